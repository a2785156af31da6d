// Stand-in for the FPS kit's Ironsights: aiming and reloading state of the local player.
using UnityEngine;

public class Ironsights : MonoBehaviour
{
	public bool reloading;
}
