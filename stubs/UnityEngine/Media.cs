// Stand-in for Unity's sprites, audio, physics bodies, meshes and compute shaders. There is no GPU here: ComputeShader.Dispatch runs no kernel.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    // Plays its clip for the clip's length in simulated time; a clip of length 0 plays until stopped.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        private bool _loop;
        private bool _playing;
        private float _start;
        private float _pausedAt = -1;

        private float Elapsed => _pausedAt >= 0 ? _pausedAt : Machine.Time - _start;

        public bool loop
        {
            get => _loop;
            set
            {
                if (_loop && !value && clip != null && clip.length > 0)
                {
                    var e = Elapsed % clip.length;
                    if (_pausedAt >= 0)
                        _pausedAt = e;
                    else
                        _start = Machine.Time - e;
                }
                _loop = value;
            }
        }

        public bool isPlaying => _playing && _pausedAt < 0 && clip != null && (_loop || clip.length <= 0 || Elapsed < clip.length);

        public void Play()
        {
            _playing = true;
            _pausedAt = -1;
            _start = Machine.Time;
        }

        public void Pause()
        {
            if (isPlaying)
                _pausedAt = Elapsed;
        }

        public void UnPause()
        {
            if (_pausedAt < 0)
                return;
            _start = Machine.Time - _pausedAt;
            _pausedAt = -1;
        }

        public void Stop()
        {
            _playing = false;
            _pausedAt = -1;
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>
        /// Only moves by velocity times the step each fixed update. Unlike Unity's Rigidbody, this
        /// stub applies no gravity, drag, mass or collision response.
        /// </summary>
        private void FixedUpdate()
        {
            transform.position += velocity * Machine.Step;
        }
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    // Collisions come from the host, with the normals of their contacts.
    public class Collision
    {
        private readonly Vector3[] _normals;

        public Collision(params Vector3[] normals)
        {
            _normals = normals;
        }

        public ContactPoint GetContact(int index) => new ContactPoint { normal = _normals[index] };
    }

    public class Mesh : Object
    {
        public Rendering.IndexFormat indexFormat;
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            normals = new Vector3[0];
            triangles = new int[0];
        }

        // Each vertex gets the average of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            normals = new Vector3[vertices.Length];
            for (var i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
                var n = Vector3.Cross(b - a, c - a).normalized;
                for (var j = 0; j < 3; j++)
                    normals[triangles[i + j]] += n;
            }
            for (var i = 0; i < normals.Length; i++)
                normals[i].Normalize();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh;
    }

    public enum ComputeBufferType
    {
        Default = 0,
        Raw = 1,
        Append = 2
    }

    public class ComputeBuffer
    {
        private byte[] _data;
        /// <summary>
        /// The type argument is ignored, so every buffer has this counter. Since no kernel runs, it
        /// changes only through SetCounterValue, whereas in Unity appends on the GPU raise an
        /// Append buffer's counter.
        /// </summary>
        private uint _counter;

        public ComputeBuffer(int count, int stride, ComputeBufferType type = ComputeBufferType.Default)
        {
            if (count <= 0 || stride <= 0)
                throw new ArgumentException("Attempting to create a zero length compute buffer");
            _data = new byte[count * stride];
        }

        public void SetData(Array data) => Copy(data, 0, 0, data.Length, true);
        public void GetData(Array data) => Copy(data, 0, 0, data.Length, false);

        public void GetData(Array data, int managedBufferStartIndex, int computeBufferStartIndex, int count) =>
            Copy(data, managedBufferStartIndex, computeBufferStartIndex, count, false);

        // Indices count elements of the managed array's type.
        private void Copy(Array data, int managedStart, int bufferStart, int count, bool toBuffer)
        {
            var size = Marshal.SizeOf(data.GetType().GetElementType());
            if (managedStart < 0 || bufferStart < 0 || count < 0 || managedStart + count > data.Length
                || (bufferStart + count) * size > _data.Length)
                throw new ArgumentException("Accessing out of the compute buffer or the array");
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                var p = handle.AddrOfPinnedObject() + managedStart * size;
                if (toBuffer)
                    Marshal.Copy(p, _data, bufferStart * size, count * size);
                else
                    Marshal.Copy(_data, bufferStart * size, p, count * size);
            }
            finally
            {
                handle.Free();
            }
        }

        public void SetCounterValue(uint counterValue) => _counter = counterValue;

        public static void CopyCount(ComputeBuffer src, ComputeBuffer dst, int dstOffsetBytes) =>
            BitConverter.TryWriteBytes(dst._data.AsSpan(dstOffsetBytes), src._counter);

        public void Release() => _data = null;
    }

    // Keeps every parameter set on it, by name; Dispatch runs nothing.
    public class ComputeShader : Object
    {
        public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();

        /// <summary>
        /// The kernel index is ignored and buffers are keyed by name alone, so one binding serves
        /// every kernel. Unity binds a buffer to the given kernel only.
        /// </summary>
        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) => Parameters[name] = buffer;
        public void SetFloat(string name, float value) => Parameters[name] = value;
        public void SetFloats(string name, params float[] values) => Parameters[name] = values.Clone();
        public void SetInt(string name, int value) => Parameters[name] = value;
        public void SetInts(string name, params int[] values) => Parameters[name] = values.Clone();

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
        }
    }
}
