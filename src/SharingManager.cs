/*
 * Static sharing flag plus a Share entry point that takes an image name, message and position.
 */
using System;
using UnityEngine;

public class SharingManager
{
	public static bool SharingEnabled = true;

	public static void Share(
		string imgName,
		string message,
		float x, float y,
		Action onComplete)
	{
	}
}
