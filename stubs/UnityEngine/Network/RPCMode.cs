// Unity engine stand-in: RPCMode, who receives an RPC sent with NetworkView.RPC.
namespace UnityEngine
{
    public enum RPCMode
    {
        Server = 0,
        Others = 1,
        All = 2,
        OthersBuffered = 5,
        AllBuffered = 6
    }
}
