/*
 * Ramps time down toward 0.2x while drifting the camera forward and downward, then destroys the
 * object. The weapon camera is disabled for the duration. OnDestroy restores timeScale to 1 and
 * re-enables the weapon camera.
 */
using UnityEngine;

public class SlowMotionCamera : MonoBehaviour {

	private float timeStarted;

	// Use this for initialization
	void Start () {
		timeStarted = Time.time;
		if ( LevelManager.instance.fpsPlayer.weaponCam != null ) {
			LevelManager.instance.fpsPlayer.weaponCam.enabled = false;
		}
		GetComponent<Camera> ().backgroundColor = RenderSettings.fogColor;
	}
	
	// Update is called once per frame
	void Update () {
		// Time.deltaTime is scaled, so the drift slows along with the time scale.
		transform.position += (transform.forward + Vector3.down * 0.4f) * Time.deltaTime * 2;
		if ( Time.time < timeStarted + 0.6f ) {
			// The time scale drops by 2 per scaled second down to a floor of 0.2. Because
			// Time.time is also scaled, the 0.6-second window lasts longer in real time.
			Time.timeScale = Mathf.Max ( 0.2f, Time.timeScale - Time.deltaTime * 2 );
		} else {
			Destroy( gameObject );
		}
	}

	void OnDestroy() {
		Time.timeScale = 1;
		if ( LevelManager.instance.fpsPlayer.weaponCam != null ) {
			LevelManager.instance.fpsPlayer.weaponCam.enabled = true;
		}
	}
}
