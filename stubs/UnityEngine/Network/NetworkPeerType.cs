// Unity engine stand-in: NetworkPeerType, the state of the local peer.
namespace UnityEngine
{
    public enum NetworkPeerType
    {
        Disconnected = 0,
        Server = 1,
        Client = 2,
        Connecting = 3
    }
}
