/*
 * Static boolean switches kept in one place for other code to read.
 */
using UnityEngine;

public class Config
{
	public static bool SHOULD_LOG_SAVE_DATA_TO_FILE = false;
	public static bool IS_DESKTOP_MODE = true;
	public static bool IS_DEMO_MODE = false;
	public static bool IS_ANDROID = false;
}
