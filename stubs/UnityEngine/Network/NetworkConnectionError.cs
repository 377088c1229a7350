// Unity engine stand-in: NetworkConnectionError, the result of a connection attempt (OnFailedToConnect).
namespace UnityEngine
{
    public enum NetworkConnectionError
    {
        NoError = 0,
        ConnectionFailed = 15,
        AlreadyConnectedToServer = 16,
        TooManyConnectedPlayers = 18,
        RSAPublicKeyMismatch = 21,
        ConnectionBanned = 22,
        InvalidPassword = 23,
        EmptyConnectTarget = -4
    }
}
