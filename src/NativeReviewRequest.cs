using System.Runtime.InteropServices;
using UnityEngine;

public class NativeReviewRequest
{
#if UNITY_IOS
	[DllImport ("__Internal")]
	private static extern void _RequestReview ();
#endif

	public static void RequestReview () {
#if UNITY_IOS
		if (Application.platform != RuntimePlatform.IPhonePlayer)
			return;
		
		_RequestReview ();
#endif
	}
}
