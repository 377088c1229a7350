// Unity engine stand-in: Mesh and MeshFilter, data only: vertex arrays are kept as given; nothing is drawn.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];

        public Mesh() { }
    }

    /// <summary>Holds the mesh a renderer would draw; mesh and sharedMesh are the same reference.</summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }
}
