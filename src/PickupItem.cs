using System;
using UnityEngine;

/// <summary>
/// Requires a NetworkView; the fields below are read-only through the properties.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class PickupItem : MonoBehaviour {

    /// <summary>
    /// Values are explicit; Undefined (-1) is the default until a type is set on the component.
    /// </summary>
    public enum PickupItemTypes {
        Undefined = -1,
        Apple = 0,
        PowerUp = 1,
        PowerUpArea = 2,
        PowerUpCollision = 3,
    }

    #region fields

    /// <summary>
    /// Type of this item.
    /// </summary>
    public PickupItemTypes itemType = PickupItemTypes.Undefined;

    /// <summary>
    /// Is this item always available (e.g. apple)?
    /// </summary>
    public bool isAlwaysAvailable = false;

    /// <summary>
    /// Will this item ignore collisions with tracers?
    /// </summary>
    public bool ignoreTracerCollisions = false;

    #endregion

    #region properties

    /// <summary>
    /// Gets the type of the item.
    /// </summary>
    /// <value>The type of the item.</value>
    public PickupItemTypes ItemType {
        get { return this.itemType; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is always available.
    /// </summary>
    /// <value><c>true</c> if this instance is always available; otherwise, <c>false</c>.</value>
    public bool IsAlwaysAvailable {
        get { return this.isAlwaysAvailable; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance ignore tracer collisions.
    /// </summary>
    /// <value><c>true</c> if this instance ignore tracer collisions; otherwise, <c>false</c>.</value>
    public bool IgnoreTracerCollisions {
        get { return this.ignoreTracerCollisions; }
    }

    #endregion
}
