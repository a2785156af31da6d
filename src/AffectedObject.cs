using UnityEngine;

// A renderer LightBulbs tints, with its material instances.
public class AffectedObject
{
	public GameObject g;
	public Renderer r;
	public Material[] m;
}
