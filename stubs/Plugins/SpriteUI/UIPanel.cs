// Stand-in for the sprite UI kit's UIPanel (an outside Unity asset): a group of controls; the scripts only hold a reference to it.
using UnityEngine;

/// <summary>
/// A panel grouping sprite-UI controls under its GameObject.
/// </summary>
public class UIPanel : MonoBehaviour
{
}
