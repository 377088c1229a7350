// Unity engine stand-in: the legacy particle components (ParticleEmitter, ParticleAnimator, ParticleRenderer), data only: no particle exists.
namespace UnityEngine
{
    public enum ParticleRenderMode
    {
        Billboard = 0,
        SortedBillboard = 2,
        Stretch = 3,
        HorizontalBillboard = 4,
        VerticalBillboard = 5
    }

    /// <summary>The emitter's settings; nothing is emitted or simulated.</summary>
    public class ParticleEmitter : Component
    {
        private bool isEnabled = true;

        public bool emit = true;
        public float minSize = 0.1f;
        public float maxSize = 0.1f;
        public float minEnergy = 3f;
        public float maxEnergy = 3f;
        public float minEmission = 50f;
        public float maxEmission = 50f;
        public float emitterVelocityScale = 0.05f;
        public bool useWorldSpace = true;

        public bool enabled {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
    }

    /// <summary>How particles would move and change over their life; kept as set.</summary>
    public class ParticleAnimator : Component
    {
        public bool doesAnimateColor = true;
        public float sizeGrow;
        public Vector3 rndForce;
        public Vector3 force;
        public float damping = 1f;
        public bool autodestruct;
        public Color[] colorAnimation = {
            new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 1f),
            new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 1f)
        };
    }

    /// <summary>A renderer for particles, with its render mode; draws nothing.</summary>
    public class ParticleRenderer : Renderer
    {
        public ParticleRenderMode particleRenderMode = ParticleRenderMode.Billboard;
        public float lengthScale = 2f;
        public float maxParticleSize = 0.25f;
    }
}
