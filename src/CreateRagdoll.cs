/*
 * Turns a spawned ragdoll into a copy of a character's pose at death. It pushes one limb, plays a
 * random death clip, starts dissolving after four seconds and destroys the object at six.
 */
using UnityEngine;
using System.Collections;

public class CreateRagdoll : MonoBehaviour {
	
	private AudioSource 		ragdollAS;
	public bool 				isSwat; // only for soldiers
	public AudioClip[] 			deathClips;
	public Transform			targetCharacter;
	public string 				hitLimb;
	public int					force;
	public Material[] 			outfits;
	public SkinnedMeshRenderer[]meshRenderers;

	public Vector3 				hitDirection = Vector3.forward;

	public Material				dissovleMaterial;
	
	/// <summary>
	/// Each collider's transform copies the same-named bone of targetCharacter and becomes a
	/// dynamic rigidbody. Every collider needs a matching bone and a Rigidbody.
	/// </summary>
	private void Ragdollize(){
		if(targetCharacter != null){
			Collider[] cols = GetComponentsInChildren<Collider>();
			for(int i=0; i<cols.Length; i++){
				Transform col = cols[i].transform;
				Transform targetBodypart = FindChildInChildren(targetCharacter, col.name);
				col.position = targetBodypart.position;
				col.rotation = targetBodypart.rotation;

				Rigidbody r = col.GetComponent<Rigidbody>();
				r.isKinematic = false;
				r.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
				r.interpolation = RigidbodyInterpolation.Interpolate;
			}

			Rigidbody hit = null;
			if(hitLimb != null){
				Transform limb = FindChildInChildren(transform, hitLimb);
				if(limb != null){
					hit = limb.GetComponent<Rigidbody>();
				}
			}

			// With no named hit limb found, a spine bone chosen by isSwat takes the impulse.
			if(hit == null){
				if(isSwat){
					hit = (FindChildInChildren(transform, "mixamorig:Spine1")).GetComponent<Rigidbody>();
				} else{
					hit = (FindChildInChildren(transform, "mixamorig:Spine2")).GetComponent<Rigidbody>();
				}
			}

			// The impulse is scaled by 2.75: force 10 with a unit direction gives magnitude 27.5.
			hit.AddForce(hitDirection * force * 2.75f, ForceMode.Impulse);
		}
	}

	/// <summary>
	/// Returns the first same-named transform in GetComponentsInChildren order (parent first), or
	/// null.
	/// </summary>
	private Transform FindChildInChildren(Transform parent, string name){
		if(parent.name == name){
			return parent;
		}

		Transform[] children = parent.GetComponentsInChildren<Transform>();
		foreach (Transform child in children){
			if (child.name == name){
				return child;
			}
		}
		return null;
	}
	
	/// <summary>
	/// An outfit of -1 keeps the current materials; the outfit is applied before the ragdoll pose
	/// is copied.
	/// </summary>
	public void Instantiate(int outfit = -1, int flag = 0){
		if(outfit != -1){
			SetOutfit(outfit, flag);
		}
		ragdollAS = GetComponent<AudioSource>();
		Ragdollize ();

		ragdollAS.clip = deathClips[Random.Range(0, deathClips.Length)];
		ragdollAS.Play();
		
		Destroy (gameObject, 6f);
		StartCoroutine(Dissolve());
	}

	IEnumerator Dissolve()
	{
		yield return new WaitForSeconds(4);
		
		Renderer[] rs = GetComponentsInChildren<Renderer>();
		Material[] mats = new Material[rs.Length];
		
		int i = 0;
		// One random offset is shared by all renderers, so the dissolve pattern lines up across
		// the body.
		Vector2 o = new Vector2(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
		foreach (Renderer r in rs)
		{
			// Each renderer gets its own copy of the dissolve material, carrying over its texture
			// and color.
			Material nm = Instantiate(dissovleMaterial);
			nm.mainTexture = r.material.mainTexture;
			nm.color = r.material.color;
			nm.SetTextureOffset("_DissolveTex", o);
			
			r.material = nm;
			
			mats[i] = nm;
			i++;
		}
		
		float t = 0;
		bool noShadow = false;
		while (t < 2)
		{
			foreach (Material mat in mats)
		    {
				// _Phase falls from 1 to 0 over two seconds: t 0.5 gives 0.75. It finishes as the
				// six-second destroy fires.
				mat.SetFloat("_Phase", (2-t) / 2);
			}
			
			t += Time.deltaTime;

			// Shadows are turned off once, 1.5 s into the fade.
			if (t > 1.5f && !noShadow)
			{
				foreach (Renderer r in rs)
				{
					r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				}

				noShadow = true;
			}
			
			yield return null;
		}
	}

	public void SetOutfit(int outfit, int f)
	{
		// Sets the first five mesh renderers; their second material slot gets the flag offset.
		for(int i = 0; i < 5; i++)
		{
			meshRenderers[i].material = outfits[outfit];
			meshRenderers[i].materials[1].SetTextureOffset("_MainTex", Utility.GetFlagOffset(f));
		}
	}
}
