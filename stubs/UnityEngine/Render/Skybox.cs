// Unity engine stand-in: Skybox, data only: a camera's sky material; nothing is drawn.
namespace UnityEngine
{
    public class Skybox : Behaviour
    {
        public Material material;
    }
}
