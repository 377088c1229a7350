// Unity engine stand-in: LayerMask, a bit mask of layers, with the fixed table of layer names (Unity's built-ins and the game's).
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] names = new string[32];
        private int mask;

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

        public int value {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask m) { return m.mask; }

        public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }

        /// The layer's index, or -1 for an unknown name.
        public static int NameToLayer(string layerName) {
            for (int i = 0; i < names.Length; i++) {
                if (names[i] != null && names[i] == layerName) return i;
            }
            return -1;
        }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 && names[layer] != null ? names[layer] : ""; }
    }
}
