// Unity engine stand-in: Rigidbody, moved by gravity and velocity in the physics step; rotation is not simulated.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private const float SleepVelocity = 0.14f;
        private const int StepsToSleep = 10;

        private Vector3 linearVelocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public float drag;
        public bool freezeRotation;
        private bool sleeping;
        private int slowSteps;

        public Rigidbody() { Physics.Hook(); }

        public Vector3 velocity {
            get { return linearVelocity; }
            set { linearVelocity = value; WakeUp(); }
        }

        public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }

        /// Changes the velocity at once by what the force gives over one fixed step; kinematic bodies take no force.
        public void AddForce(Vector3 force, ForceMode mode) {
            if (isKinematic) return;
            switch (mode) {
                case ForceMode.Force: linearVelocity += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: linearVelocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: linearVelocity += force / mass; break;
                default: linearVelocity += force; break;
            }
            WakeUp();
        }

        public void Sleep() {
            sleeping = true;
            linearVelocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        public void WakeUp() {
            sleeping = false;
            slowSteps = 0;
        }

        public bool IsSleeping() { return sleeping; }

        internal bool IsMoving { get { return !isKinematic && !sleeping; } }

        /// Gravity, drag and velocity over one step.
        internal void Integrate(float dt) {
            if (!IsMoving) return;
            if (useGravity) linearVelocity += Physics.gravity * dt;
            linearVelocity *= Mathf.Clamp01(1f - drag * dt);
            transform.position += linearVelocity * dt;
        }

        /// Takes away the part of the velocity that goes against the normal (no bounce).
        internal void StopAlong(Vector3 normal) {
            float into = Vector3.Dot(linearVelocity, normal);
            if (into < 0f) linearVelocity -= normal * into;
        }

        /// Falls asleep after staying slow for some steps.
        internal void CheckSleep() {
            if (!IsMoving) return;
            slowSteps = linearVelocity.magnitude < SleepVelocity ? slowSteps + 1 : 0;
            if (slowSteps >= StepsToSleep) Sleep();
        }
    }
}
