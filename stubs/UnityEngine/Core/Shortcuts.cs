// Unity engine stand-in: the old shortcut properties (renderer, collider, ...) of GameObject and Component.
namespace UnityEngine
{
    public sealed partial class GameObject
    {
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
    }

    public partial class Component
    {
        /// <summary>
        /// Unlike the old Unity Component, which also had an audio shortcut, this stub has none:
        /// use gameObject.audio or GetComponent&lt;AudioSource&gt;().
        /// </summary>
        public Renderer renderer { get { return gameObject.renderer; } }
        public Collider collider { get { return gameObject.collider; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public Camera camera { get { return gameObject.camera; } }
        public Animation animation { get { return gameObject.animation; } }
        public NetworkView networkView { get { return gameObject.networkView; } }
        public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }
    }
}
