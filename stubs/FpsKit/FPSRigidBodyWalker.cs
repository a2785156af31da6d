// Stand-in for the FPS kit's FPSRigidBodyWalker: the player's body mover (only its transform is read).
using UnityEngine;

public class FPSRigidBodyWalker : MonoBehaviour
{
}
