// Stand-in for the Unity engine (UnityEngine): TextAsset, BoneWeight and CombineInstance, plain holders
// of their values. A TextAsset holds text or, as a .bytes asset does, raw bytes.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        public TextAsset(byte[] bytes)
        {
            _bytes = bytes ?? new byte[0];
        }

        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public byte[] bytes { get { return (byte[])_bytes.Clone(); } }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
