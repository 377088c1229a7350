// Unity engine stand-in: TextAsset, a text file of the project; the host builds it from a string or bytes.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private string content = "";
        private byte[] raw;

        public TextAsset() { }

        /// <summary>For the host and tests: an asset holding this text.</summary>
        public TextAsset(string text) { content = text ?? ""; }

        /// <summary>For the host and tests: a named asset holding this text.</summary>
        public TextAsset(string name, string text) : this(text) { this.name = name; }

        /// <summary>For the host and tests: an asset holding these bytes (text is their UTF-8 reading).</summary>
        public TextAsset(byte[] bytes) {
            raw = bytes == null ? new byte[0] : (byte[])bytes.Clone();
            content = Encoding.UTF8.GetString(raw);
        }

        public string text { get { return content; } }

        public byte[] bytes { get { return raw != null ? (byte[])raw.Clone() : Encoding.UTF8.GetBytes(content); } }

        public override string ToString() { return content; }
    }
}
