// Unity engine stand-in: Collision, what OnCollisionEnter/Stay/Exit receive: the other collider seen from the receiver.
using System.Collections;

namespace UnityEngine
{
    public class Collision : IEnumerable
    {
        internal Collision(Collider other, Vector3 relativeVelocity, ContactPoint[] contacts) {
            collider = other;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
        }

        /// The receiver's velocity less the other's.
        public Vector3 relativeVelocity { get; private set; }
        public Collider collider { get; private set; }
        public ContactPoint[] contacts { get; private set; }

        public IEnumerator GetEnumerator() { return contacts.GetEnumerator(); }
    }
}
