// Unity engine stand-in: TextAsset, a text file of the project; the host builds it from a string.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private string content = "";

        public TextAsset() { }

        /// <summary>For the host and tests: an asset holding this text.</summary>
        public TextAsset(string text) { content = text ?? ""; }

        /// <summary>For the host and tests: a named asset holding this text.</summary>
        public TextAsset(string name, string text) : this(text) { this.name = name; }

        public string text { get { return content; } }

        public override string ToString() { return content; }
    }
}
