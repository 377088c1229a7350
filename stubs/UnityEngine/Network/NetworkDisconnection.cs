// Unity engine stand-in: NetworkDisconnection, why the connection ended (OnDisconnectedFromServer).
namespace UnityEngine
{
    public enum NetworkDisconnection
    {
        Disconnected = 19,
        LostConnection = 20
    }
}
