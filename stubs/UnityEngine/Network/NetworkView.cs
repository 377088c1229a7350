// Unity engine stand-in: NetworkView, the component RPCs are sent through.
namespace UnityEngine
{
    public class NetworkView : Behaviour
    {
    }
}
