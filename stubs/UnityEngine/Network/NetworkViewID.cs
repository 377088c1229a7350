// Unity engine stand-in: NetworkViewID, the number that names a NetworkView on all peers, with the player that allocated it.
namespace UnityEngine
{
    public struct NetworkViewID
    {
        private readonly int id;
        private readonly NetworkPlayer ownerPlayer;

        internal NetworkViewID(int id, NetworkPlayer owner) {
            this.id = id;
            ownerPlayer = owner;
        }

        public static NetworkViewID unassigned { get { return new NetworkViewID(); } }

        public NetworkPlayer owner { get { return ownerPlayer; } }

        public override string ToString() { return id == 0 ? "Unassigned" : "AllocatedID: " + id; }

        public override bool Equals(object other) { return other is NetworkViewID && ((NetworkViewID)other).id == id; }

        public override int GetHashCode() { return id; }

        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }

        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
    }
}
