// Unity engine stand-in: the remote end of the in-process network (no Unity type): what the game server stand-in implements and plugs in as Network.remote.
namespace UnityEngine
{
    public interface INetworkPeer
    {
        /// A client asks to connect (on the frame after Network.Connect): NoError with the player number
        /// given to it, or the reason for refusing. Messages to the client go out after this returns.
        NetworkConnectionError Connect(string ip, int port, string password, out NetworkPlayer player);

        /// The client left (Network.Disconnect).
        void Disconnect(NetworkPlayer player);

        /// An RPC the client sent with a mode that reaches the server (Server, Others, All and their
        /// buffered forms), or aimed at a player other than itself (mode Server then).
        void ReceiveRPC(NetworkViewID viewID, string name, RPCMode mode, NetworkPlayer sender, object[] args);
    }
}
