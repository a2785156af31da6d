using UnityEngine;

/// <summary>
/// Spins its object around the world up axis.
/// </summary>
public class GunContainerRotator : MonoBehaviour
{
		public float rotateSpeed = 10;
		
		// Use this for initialization
		void Start ()
		{
			
		}
		
		// Update is called once per frame
		void Update ()
		{
				// A negative angle, so a positive speed turns it the other way; the speed is in
				// degrees per second.
				transform.Rotate (Vector3.up, Time.deltaTime * -rotateSpeed);
		}
}
