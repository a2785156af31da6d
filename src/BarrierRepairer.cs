/*
 * Returns an object to the pose it had at Start. Enabling the component records the current pose,
 * and Update blends back over a tenth of a second before disabling itself.
 */
using UnityEngine;

public class BarrierRepairer : MonoBehaviour
{
	Vector3 		originalPosition;
	Vector3 		fromPosition;

	Quaternion 		originalRotation;
	Quaternion		fromRotation;
	
	float 			lerpTimer;

	void Start()
	{
		lerpTimer = 0;
		originalPosition = transform.position;
		originalRotation = transform.rotation;
		
		// Disabled until something enables it, which triggers OnEnable.
		enabled = false;
	}

	void Update()
	{
		if(enabled)
		{
			// Multiplying by 10 makes the blend take 0.1 s.
			lerpTimer += Time.deltaTime * 10;
			if(lerpTimer >= 1)
			{
				lerpTimer = 1;
				enabled = false;
			}
			
			transform.position = Vector3.Lerp(fromPosition, originalPosition, lerpTimer);
			transform.rotation = Quaternion.Slerp(fromRotation, originalRotation, lerpTimer);
		}
	}

	void OnEnable()
	{
		fromPosition = transform.position;
		fromRotation = transform.rotation;
		
		lerpTimer = 0;
	}
}
