// Stand-in for the voice chat add-on's WalkieTalkie: an empty component on the player prefab.
using UnityEngine;

public class WalkieTalkie : MonoBehaviour
{
}
