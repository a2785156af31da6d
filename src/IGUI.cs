// Anything GUIDrawer draws: OnDGUI runs inside its OnGUI.
public interface IGUI
{
	void OnDGUI();
}
