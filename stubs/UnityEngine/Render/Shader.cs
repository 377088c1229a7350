// Unity engine stand-in: Shader, data only: a shader is its name; nothing is compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

        public int maximumLOD = -1;

        internal Shader(string name) { this.name = name; }

        /// <summary>The shader of that name; every name is known, and one name gives one shader.</summary>
        public static Shader Find(string name) {
            if (name == null) return null;
            Shader s;
            if (!byName.TryGetValue(name, out s) || s == null) {
                s = new Shader(name);
                byName[name] = s;
            }
            return s;
        }
    }
}
