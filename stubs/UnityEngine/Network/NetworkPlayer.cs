// Unity engine stand-in: NetworkPlayer, a peer by number; the server is player "0".
namespace UnityEngine
{
    public struct NetworkPlayer
    {
        private readonly int index;
        private readonly string address;
        private readonly int portNumber;

        /// For the remote end: the player number it gives a peer, with the peer's address.
        public NetworkPlayer(int index, string ipAddress, int port) {
            this.index = index;
            address = ipAddress;
            portNumber = port;
        }

        public string ipAddress { get { return address ?? "127.0.0.1"; } }
        public int port { get { return portNumber; } }

        public override string ToString() { return index.ToString(); }

        public override bool Equals(object other) { return other is NetworkPlayer && ((NetworkPlayer)other).index == index; }

        public override int GetHashCode() { return index; }

        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }

        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
    }
}
