// The prefabs the scenes hand to the scripts, built in code.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// A vehicle: the cycle that a player of that vehicle type rides.
        public static Transform VehiclePrefab(string vehicleType)
        {
            var root = new GameObject(vehicleType);
            EngineDriver.MakePrefab(root);
            return root.transform;
        }
    }
}
