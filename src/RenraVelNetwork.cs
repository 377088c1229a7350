/*
 * Empty component whose attribute makes Unity add a NetworkView alongside it.
 */
using UnityEngine;
using System.Net.Sockets;

[RequireComponent(typeof(NetworkView))]
public class RenraVelNetwork : MonoBehaviour
{
}
