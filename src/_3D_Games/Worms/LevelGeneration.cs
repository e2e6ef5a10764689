/*
 * Builds terrain from chunks on the GPU using two compute shaders. OnClick_Randomize and
 * OnValueChanged_UpdateOctaves prepare per-octave random offsets and a sign. OnClick_Generate
 * reads the sizes and sliders, removes the old chunks, fits the ground plane and calls
 * GenerateMap. GenerateMap allocates buffers once and sets the shared shader inputs. For each
 * chunk, GenerateChunk runs the density kernel to fill grid points and the marching kernel to
 * append triangles, then reads them back into a Chunk mesh. All buffers are released after the
 * last chunk.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _3D_Games.Worms
{
    public class LevelGeneration : MonoBehaviour
    {
        [SerializeField] private Chunk _chunkTemplate;
        
        public Vector3Int NbChunks;

        [SerializeField] private TMP_InputField _sizeX, _sizeY, _sizeZ;

        /// <summary>
        /// Empty until the first generation, so the first removal loop finds nothing.
        /// </summary>
        private Chunk[,,] _chunks;

        public float ChunkSize;
        
        public float Floor;

        public int NbOctave;

        [SerializeField] private Slider _emptiness;
        [SerializeField] private Slider _details;

        /// <summary>
        /// Cells per chunk; the grid has one more point on each axis, 49 × 33 × 49.
        /// </summary>
        private readonly Vector3Int _gridSize = new Vector3Int(48, 32, 48);

        public Vector3 GridOrigin = new Vector3(0, -0.5f, 0);
        private Vector3[] _offsets;
        public Vector3 Scale;

        /// <summary>
        /// Either -1 or 1, passed to the density shader as "negative".
        /// </summary>
        public int Negative = 1;

        [SerializeField] private GameObject _plane;

        [SerializeField] private GameObject _player;
        
        [SerializeField] private ComputeShader _density;
        [SerializeField] private ComputeShader _marching;
        
        /// <summary>
        /// Matches the 36-byte (3 × 3 × 4) stride of the triangle buffer. The indexer returns V1
        /// for 0 and V2 for 1; any other index returns V3.
        /// </summary>
        private struct Triangle
        {
            private Vector3 V1;
            private Vector3 V2;
            private Vector3 V3;
            
            public Vector3 this[int i]
            {
                get
                {
                    switch (i)
                    {
                        case 0: return V1;
                        case 1: return V2;
                        default: return V3;
                    }
                }
            }
        }

        private void Start()
        {
            _chunks = new Chunk[0, 0, 0];
            _offsets = new[] { new Vector3(0, 0, 0) };
            NbChunks = new Vector3Int(2, 2, 2);
            Scale = new Vector3(0.5f, 0.5f, 0.5f);
            ChunkSize = 0.5f;
        }
        
        private void Update() { }

        public void OnClick_Randomize()
        {
            // Replaces every offset with a new random one in ±10000, one per octave.
            NbOctave = (int) _details.value;
            _offsets = new Vector3[NbOctave];
            
            for (int i = 0; i < NbOctave; i++)
            {
                _offsets[i] = new Vector3(Random.Range(-10000f, 10000f), Random.Range(-10000f, 10000f), Random.Range(-10000f, 10000f));
            }
            
            // Random.Range with ints excludes the upper bound, so 0 and 1 are equally likely.
            Negative = Random.Range(0, 2) == 0 ? -1 : 1;
        }

        /// <summary>
        /// Keeps existing offsets and adds random ones for new octaves. Going from 3 to 5 keeps 3
        /// and adds 2; going from 5 to 3 keeps the first 3.
        /// </summary>
        public void OnValueChanged_UpdateOctaves()
        {
            Vector3[] offsets = new Vector3[(int)_details.value];

            for (int i = 0; i < _offsets.Length && i < offsets.Length; i++)
            {
                offsets[i] = _offsets[i];
            }

            for (int i = _offsets.Length; i < offsets.Length; i++)
            {
                offsets[i] = new Vector3(Random.Range(-10000f, 10000f), Random.Range(-10000f, 10000f), Random.Range(-10000f, 10000f));
            }

            _offsets = offsets;
        }

        public void OnClick_Generate()
        {
            _player.transform.position = new Vector3(0, 1, 0);
            
            foreach (Chunk chunk in _chunks)
            {
                if (chunk != null) chunk.Remove();
            }
          
            // An empty field means 2. Non-numeric text makes int.Parse throw FormatException.
            NbChunks = new Vector3Int(
                _sizeX.text == "" ? 2 : int.Parse(_sizeX.text), 
                _sizeY.text == "" ? 2 : int.Parse(_sizeY.text),
                _sizeZ.text == "" ? 2 : int.Parse(_sizeZ.text));
            
            NbOctave = (int) _details.value;
            // Emptiness is divided among the octaves, so emptiness 3 with 6 octaves gives -0.5.
            // With 0 octaves the float division gives -∞ or NaN.
            Floor = -_emptiness.value / NbOctave;
            
            // With ChunkSize 0.5 a chunk is 24 units wide, so NbChunks × 12 centres the plane. Two
            // chunks give centre 24 and scale 7.
            _plane.transform.localScale = new Vector3(2 + NbChunks.x * 2.5f, 1, 2 + NbChunks.z * 2.5f);
            _plane.transform.position = new Vector3(NbChunks.x * 12, 0, NbChunks.z * 12);
            
            GenerateMap();
        }
        
        private void GenerateMap()
        {
            _chunks = new Chunk[NbChunks.x, NbChunks.y, NbChunks.z];
            
            // One float4 (16 bytes) per grid point, 79233 in all. It is reused for every chunk.
            ComputeBuffer points = new ComputeBuffer((_gridSize.x + 1) * (_gridSize.y + 1) * (_gridSize.z + 1), 4 * 4);
            
            // 12-byte stride holds one Vector3 per octave. ComputeBuffer requires a count above
            // zero.
            ComputeBuffer offsets = new ComputeBuffer(NbOctave, 3 * 4);
            offsets.SetData(_offsets);
            
            _density.SetBuffer(0, "points", points);
            _density.SetFloats("size", new float[] {_gridSize.x + 1, _gridSize.y + 1, _gridSize.z + 1});
            _density.SetFloat("floor", Floor);
            _density.SetInts("nbChunks", NbChunks.x, NbChunks.y, NbChunks.z);
            _density.SetFloat("gap", ChunkSize);
            _density.SetBuffer(0, "offsets", offsets);
            _density.SetInt("nbOctave", NbOctave);
            _density.SetFloats("scale", Scale.x, Scale.y, Scale.z);
            _density.SetInt("negative", Negative);
            
            // Buffer sizes allow up to five triangles per cell.
            const int maxTriangles = 5;
            
            // Append buffer filled by the marching kernel. Its counter is reset before each chunk;
            // otherwise counts would pile up across chunks.
            ComputeBuffer triangles = new ComputeBuffer(_gridSize.x * _gridSize.y * _gridSize.z * maxTriangles, 3 * 3 * 4, ComputeBufferType.Append);
            
            ComputeBuffer triCount = new ComputeBuffer(1, sizeof(int), ComputeBufferType.Raw);
            
            // Reused for every chunk and sized for the maximum.
            Triangle[] trianglesArray = new Triangle[_gridSize.x * _gridSize.y * _gridSize.z * maxTriangles];
			
            _marching.SetBuffer(0, "triangles", triangles);
            _marching.SetBuffer(0, "points", points);
            _marching.SetInts("size", _gridSize.x + 1, _gridSize.y + 1, _gridSize.z + 1);
            _marching.SetFloat("floor", Floor);
            
            for (int x = 0; x < NbChunks.x; x++)
            {
                for (int y = 0; y < NbChunks.y; y++)
                {
                    for (int z = 0; z < NbChunks.z; z++)
                    {
                        // Resets the append counter so each chunk's triangles start at index 0.
                        triangles.SetCounterValue(0);
                        GenerateChunk(triangles, triCount, trianglesArray, x, y, z);
                    }
                }
            }
            
            points.Release();
            triangles.Release();
            triCount.Release();
            offsets.Release();
        }
        
        private void GenerateChunk(ComputeBuffer triangles, ComputeBuffer triCount, Triangle[] trianglesArray, int x, int y, int z)
        {
            // Only the chunk index changes between chunks; every other input was set once in
            // GenerateMap.
            _density.SetInts("chunk", x, y, z);
            
            // Density must run first because the marching kernel reads the points it writes.
            _density.Dispatch(0, 3, 16, 3);
            _marching.Dispatch(0, 3, 16, 3);

            // Copies the append counter into triCount. GetData then waits for the GPU, giving the
            // triangle count.
            ComputeBuffer.CopyCount(triangles, triCount, 0);
            int[] count = { 0 };
            triCount.GetData(count);
            int length = count[0];
            
            // Reads back only the triangles written for this chunk.
            triangles.GetData(trianglesArray, 0, 0, length);
            
            // Chunk (1, 0, 2) with ChunkSize 0.5 lands at (24, -0.5, 48).
            Vector3 position = GridOrigin + new Vector3(x * _gridSize.x, y * _gridSize.y, z * _gridSize.z) * ChunkSize;
            
            Chunk chunk = Instantiate(_chunkTemplate, position, Quaternion.identity);
            
            Mesh mesh = chunk.Mesh;
            
            // Vertices are not shared: triangle i uses vertices i×3 to i×3+2.
            Vector3[] vertices = new Vector3[length * 3];
            int[] meshTriangles = new int[length * 3];
            
            for (int i = 0; i < length; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    meshTriangles[i * 3 + j] = i * 3 + j;
                    vertices[i * 3 + j] = trianglesArray[i][j];
                }
            }
            
            // 32-bit indices are needed because a chunk can exceed the 65535 vertices allowed by
            // 16-bit indices.
            mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            mesh.vertices = vertices;
            mesh.triangles = meshTriangles;
            // The collider and normals are refreshed only after the mesh data is set.
            chunk.UpdateCollider();
            chunk.UpdateLight();
            
            _chunks[x, y, z] = chunk;
            
            if (length > 21800)
            {
                Debug.LogError($"{length} Triangles in");
            }
        }
    }
}
