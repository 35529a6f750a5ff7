/// <summary>
/// Switches of the debug menu (Main.OnGUI) and of the remote configuration ("game.*").
/// </summary>
public static class Settings {
#if DEBUG
	public static readonly bool CAN_SETTINGS = true;
#else
	public static readonly bool CAN_SETTINGS = false;
#endif
	public static bool GUI_SETTINGS = false;
	// On: each mouse draws from its own random seeded by the level, so a replay moves the same way.
	public static bool SEED = true;
	public static bool JUMPER_CONTROL = false;
	public static bool OTHERS_CONTROL = false;
	public static bool BEST_SCORES = false;
	public static bool ALWAYS_GIFT = false;
}
