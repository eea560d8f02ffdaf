/*
 * Locks and hides the cursor when it is disabled, and unlocks and shows it when enabled.
 * Initialize switches it to disabled.
 */
using UnityEngine;

public static class MouseCursorUtility
{
	private static bool enableCursor = true;

	public static bool isEnabled() { return enableCursor; }

	private static void Lock(bool doLock)
	{
		Screen.lockCursor = doLock;
		Screen.showCursor = !doLock;
	}

	public static void Initialize()
	{
		Enable (false);
	}

	public static void Enable( bool enable )
	{
		if (enable == enableCursor) {
			return;
		}

		enableCursor = enable;
		if (enable) {
			Lock (false);
		} else {
			Lock (true);
		}
	}

}
