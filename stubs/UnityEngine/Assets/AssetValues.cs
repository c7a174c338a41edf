// Stand-in for the Unity engine (UnityEngine): TextAsset, BoneWeight and CombineInstance, plain holders
// of their values.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string _text;

        public TextAsset(string text)
        {
            _text = text ?? "";
        }

        public string text { get { return _text; } }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(_text); } }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
