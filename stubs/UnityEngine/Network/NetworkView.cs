// Unity engine stand-in: NetworkView, the component RPCs are sent through; each view gets its own view ID.
namespace UnityEngine
{
    public class NetworkView : Behaviour
    {
        public int group;
        public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
        private NetworkViewID id;
        // The instance the id belongs to: a copy made by Instantiate gets an id of its own.
        private int idOwnerInstance;

        /// A scene view (owned by the server) is numbered when first asked; setting it takes the given id.
        public NetworkViewID viewID {
            get {
                if (idOwnerInstance != GetInstanceID()) {
                    id = Network.AllocateViewID(Network.ServerPlayer);
                    idOwnerInstance = GetInstanceID();
                }
                return id;
            }
            set {
                id = value;
                idOwnerInstance = GetInstanceID();
            }
        }

        public NetworkPlayer owner { get { return viewID.owner; } }

        public void RPC(string name, RPCMode mode, params object[] args) { Network.Send(this, name, mode, args); }

        public void RPC(string name, NetworkPlayer target, params object[] args) { Network.Send(this, name, target, args); }

        /// The view with the id among the scene's objects, or null.
        public static NetworkView Find(NetworkViewID viewID) {
            foreach (GameObject go in Scene.Objects) {
                if (go.isDestroyed) continue;
                foreach (Component c in go.components) {
                    NetworkView view = c as NetworkView;
                    if (view != null && !view.isDestroyed && view.viewID == viewID) return view;
                }
            }
            return null;
        }
    }
}
