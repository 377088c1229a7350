// Unity engine stand-in: NetworkStateSynchronization, a NetworkView's state sync setting (data only: no state is synchronized).
namespace UnityEngine
{
    public enum NetworkStateSynchronization
    {
        Off = 0,
        ReliableDeltaCompressed = 1,
        Unreliable = 2
    }
}
