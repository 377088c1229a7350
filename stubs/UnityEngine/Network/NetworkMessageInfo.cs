// Unity engine stand-in: NetworkMessageInfo, the trailing parameter an [RPC] method may declare.
namespace UnityEngine
{
    public struct NetworkMessageInfo
    {
        internal NetworkMessageInfo(double timestamp, NetworkPlayer sender, NetworkView networkView) : this() {
            this.timestamp = timestamp;
            this.sender = sender;
            this.networkView = networkView;
        }

        /// Network.time when the message was sent.
        public double timestamp { get; private set; }
        public NetworkPlayer sender { get; private set; }
        public NetworkView networkView { get; private set; }
    }
}
