/*
 * Hashes the remote soldier's Animator parameter names once with Animator.StringToHash, so callers
 * pass these ints to Animator setters; each string must match the controller's parameter name
 * exactly.
 */
using UnityEngine;

// Animator parameters of the remote soldier.
public class SWATAnimStates
{
	public static readonly int vx = Animator.StringToHash("vx");
	public static readonly int vy = Animator.StringToHash("vy");
	public static readonly int rifle_fire = Animator.StringToHash("rifle_fire");
	public static readonly int reload = Animator.StringToHash("reload");
	public static readonly int reaction = Animator.StringToHash("reaction");
	public static readonly int knife = Animator.StringToHash("knife");
	public static readonly int death = Animator.StringToHash("death");
	public static readonly int aim = Animator.StringToHash("aim");
	public static readonly int state = Animator.StringToHash("state");
}
