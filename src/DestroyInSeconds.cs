/*
 * Removes its GameObject one second after it starts.
 */
using UnityEngine;

public class DestroyInSeconds : MonoBehaviour
{
	void Start()
	{
		Destroy(gameObject, 1.0f);
	}
}
