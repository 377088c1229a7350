// Unity engine stand-in: MasterServer, the host list; the game server stand-in feeds it through hostSource.
using System;

namespace UnityEngine
{
    public static class MasterServer
    {
        /// The master server stand-in: the hosts registered for a game type. Null: the list stays empty.
        public static Func<string, HostData[]> hostSource;
        private static HostData[] hosts = new HostData[0];

        /// The list arrives on the next frame, with OnMasterServerEvent(HostListReceived).
        public static void RequestHostList(string gameTypeName) {
            Network.NextFrame(() => {
                if (hostSource == null) return;
                hosts = hostSource(gameTypeName) ?? new HostData[0];
                Network.SendToAll("OnMasterServerEvent", MasterServerEvent.HostListReceived);
            });
        }

        /// What has arrived so far.
        public static HostData[] PollHostList() { return (HostData[])hosts.Clone(); }

        public static void ClearHostList() { hosts = new HostData[0]; }
    }
}
