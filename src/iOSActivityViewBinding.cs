using System.Runtime.InteropServices;
using UnityEngine;

public class iOSActivityViewBinding
{
#if UNITY_IOS
	[DllImport ("__Internal")]
	private static extern void _NativeShare (string message, string imgName, float x, float y);
#endif

	public static void Share (string message, string imgName, float x, float y) {
#if UNITY_IOS
		if (Application.platform != RuntimePlatform.IPhonePlayer)
			return;
		
		_NativeShare (message, imgName, x, y);
#endif
	}
}
