/*
 * Holds one terrain chunk's mesh, shared by its MeshFilter and MeshCollider. LevelGeneration fills
 * Mesh, then calls UpdateCollider and UpdateLight, and later calls Remove.
 */
using UnityEngine;

namespace _3D_Games.Worms
{
    public class Chunk : MonoBehaviour
    {
        [HideInInspector] public Mesh Mesh;
        private MeshFilter _meshFilter;
        private MeshCollider _meshCollider;

        private void Awake()
        {
            Mesh = new Mesh();
            _meshFilter = GetComponent<MeshFilter>();
            _meshCollider = GetComponent<MeshCollider>();
        
            _meshFilter.sharedMesh = Mesh;
            _meshCollider.sharedMesh = Mesh;
        }

        public void UpdateCollider()
        {
            // Clearing and reassigning forces the collider to rebuild from the changed mesh data.
            _meshCollider.sharedMesh = null;
            _meshCollider.sharedMesh = Mesh;
        }

        public void UpdateLight()
        {
            Mesh.RecalculateNormals();
        }

        public void Remove()
        {
            Mesh.Clear();
            // A mesh made with new Mesh() is not destroyed with the GameObject, so it is destroyed
            // explicitly.
            Destroy(Mesh);
            Destroy(gameObject);
        }
    }
}
