// Stand-in for the sprite UI kit's UIPanelManager (an outside Unity asset): holds panels; the scripts only hold a reference to it.
using UnityEngine;

/// <summary>
/// Manages the panels under its GameObject.
/// </summary>
public class UIPanelManager : MonoBehaviour
{
}
