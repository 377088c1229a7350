// Unity engine stand-in: LayerMask, the fixed table of layer names (Unity's built-ins and the game's).
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] names = new string[32];

        static LayerMask() {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[8] = "PlaneTransitions";
            names[9] = "PowerUps";
            names[10] = "IgnoreInGameLogic";
            names[11] = "MapOnly";
        }

        /// The layer's index, or -1 for an unknown name.
        public static int NameToLayer(string layerName) {
            for (int i = 0; i < names.Length; i++) {
                if (names[i] != null && names[i] == layerName) return i;
            }
            return -1;
        }
    }
}
