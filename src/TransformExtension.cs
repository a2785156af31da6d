/*
 * Adds helpers for finding descendants of a Transform by name and listing children.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TransformExtension {

	/// <summary>
	/// Searches depth-first in pre-order, starting with t itself. It returns the first match found,
	/// or null if none exists.
	/// </summary>
	public static Transform GetChildByName( this Transform t, string name ) {
		Transform result = null;
		if ( t.name == name ) {
			return t;
		}
		for ( int i = 0; i < t.childCount; i++ ) {
			result = GetChildByName ( t.GetChild (i), name );
			if ( result != null ) {
				return result;
			}
		}
		return null;
	}

	/// <summary>
	/// Collects direct children only, in sibling order.
	/// </summary>
	public static Transform[] GetAllChildren( this Transform t ) {
		List<Transform> results = new List<Transform> ();
		for ( int i = 0; i < t.childCount; i++ ) {
			results.Add ( t.GetChild (i) );
		}
		return results.ToArray();
	}

	 public static Transform[] GetAllChildrenRecursively( this Transform t ) 
	 {
		  // GetComponentsInChildren includes t itself and, without the includeInactive flag, skips
		  // inactive descendants.
		  return t.gameObject.GetComponentsInChildren<Transform>();
	 }
}
