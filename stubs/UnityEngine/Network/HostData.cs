// Unity engine stand-in: HostData, one game server in the master server's host list.
namespace UnityEngine
{
    public sealed class HostData
    {
        public bool useNat;
        public string gameType = "";
        public string gameName = "";
        public int connectedPlayers;
        public int playerLimit;
        public string[] ip = new string[0];
        public int port;
        public string comment = "";
        public string guid = "";
    }
}
