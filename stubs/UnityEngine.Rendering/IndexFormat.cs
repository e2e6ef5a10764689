// Stand-in for Unity's mesh index buffer format: 16 bit holds up to 65535 vertices, 32 bit about 4 billion.
namespace UnityEngine.Rendering
{
    public enum IndexFormat
    {
        UInt16 = 0,
        UInt32 = 1
    }
}
