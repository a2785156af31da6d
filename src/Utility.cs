using UnityEngine;

public class Utility
{
	// The flags atlas holds FlagColumns x FlagColumns flags, flag 0 at the top left.
	const int FlagColumns = 16;

	public static Vector2 GetFlagOffset(int flag)
	{
		Rect r = GetFlag(flag);
		return new Vector2(r.x, r.y);
	}

	public static Rect GetFlag(int flag)
	{
		flag = (flag % (FlagColumns * FlagColumns) + FlagColumns * FlagColumns) % (FlagColumns * FlagColumns);
		float size = 1f / FlagColumns;
		return new Rect((flag % FlagColumns) * size, 1f - (flag / FlagColumns + 1) * size, size, size);
	}
}
