// Stand-in for the touch kit's EasyButton: an on-screen button by name whose static events fire while it is
// shown. The host presses it with EasyButton.Down / Press / Up.
using System.Collections.Generic;
using UnityEngine;

public class EasyButton : MonoBehaviour
{
	public delegate void ButtonDownHandler(string buttonName);
	public delegate void ButtonPressHandler(string buttonName);
	public delegate void ButtonUpHandler(string buttonName);

	public static event ButtonDownHandler On_ButtonDown;
	public static event ButtonPressHandler On_ButtonPress;
	public static event ButtonUpHandler On_ButtonUp;

	static readonly List<EasyButton> buttons = new List<EasyButton>();

	public string buttonName;
	public bool isActivated = true;

	void Awake() { buttons.Add(this); }

	void OnDestroy() { buttons.Remove(this); }

	// Shows or hides every button with that name.
	public static void SetActive(string name, bool shown)
	{
		foreach (EasyButton button in buttons)
			if (button != null && button.buttonName == name) button.isActivated = shown;
	}

	// Host side: each fires its event when a shown button of that name is on an active object; true if fired.
	public static bool Down(string name)
	{
		if (!Usable(name)) return false;
		if (On_ButtonDown != null) On_ButtonDown(name);
		return true;
	}

	public static bool Press(string name)
	{
		if (!Usable(name)) return false;
		if (On_ButtonPress != null) On_ButtonPress(name);
		return true;
	}

	public static bool Up(string name)
	{
		if (!Usable(name)) return false;
		if (On_ButtonUp != null) On_ButtonUp(name);
		return true;
	}

	static bool Usable(string name)
	{
		return buttons.Exists(b => b != null && b.buttonName == name && b.isActivated && b.gameObject.activeInHierarchy);
	}
}
