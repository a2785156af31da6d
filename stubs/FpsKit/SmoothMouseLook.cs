// Stand-in for the FPS kit's SmoothMouseLook: the camera look component (only its transform is read).
using UnityEngine;

public class SmoothMouseLook : MonoBehaviour
{
}
