// Stand-in for the FPS kit's CameraKick: the main camera's recoil component, which points at the player object.
using UnityEngine;

public class CameraKick : MonoBehaviour
{
	public GameObject playerObj;
}
