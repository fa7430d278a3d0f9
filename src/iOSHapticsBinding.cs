using System.Runtime.InteropServices;
using UnityEngine;

public class iOSHapticsBinding
{
#if UNITY_IOS
	[DllImport ("__Internal")]
	private static extern void _HapticsImpactLight ();

	[DllImport ("__Internal")]
	private static extern void _HapticsImpactMedium ();

	[DllImport ("__Internal")]
	private static extern void _HapticsImpactHeavy ();

	[DllImport ("__Internal")]
	private static extern void _HapticsSelectionChanged ();

	[DllImport ("__Internal")]
	private static extern void _HapticsNotificationError ();

	[DllImport ("__Internal")]
	private static extern void _HapticsNotificationWarning ();

	[DllImport ("__Internal")]
	private static extern void _HapticsNotificationSuccess ();
#endif

	public static bool isOn = true;

	public static void HapticsImpactLight () {
#if UNITY_IOS
		if (Application.platform != RuntimePlatform.IPhonePlayer || !isOn)
			return;
		
		_HapticsImpactLight ();
#endif
	}

	public static void HapticsImpactMedium () {
#if UNITY_IOS
		if (Application.platform != RuntimePlatform.IPhonePlayer || !isOn)
			return;
		
		_HapticsImpactMedium ();
#endif
	}

	public static void HapticsImpactHeavy () {
#if UNITY_IOS
		if (Application.platform != RuntimePlatform.IPhonePlayer || !isOn)
			return;
		
		_HapticsImpactHeavy ();
#endif
	}

	public static void HapticsSelectionChanged () {
#if UNITY_IOS
		if (Application.platform != RuntimePlatform.IPhonePlayer || !isOn)
			return;

		_HapticsSelectionChanged ();
#endif
	}

	public static void HapticsNotificationError () {
#if UNITY_IOS
		if (Application.platform != RuntimePlatform.IPhonePlayer || !isOn)
			return;

		_HapticsNotificationError ();
#endif
	}

	public static void HapticsNotificationWarning () {
#if UNITY_IOS
		if (Application.platform != RuntimePlatform.IPhonePlayer || !isOn)
			return;

		_HapticsNotificationWarning ();
#endif
	}

	public static void HapticsNotificationSuccess () {
#if UNITY_IOS
		if (Application.platform != RuntimePlatform.IPhonePlayer || !isOn)
			return;

		_HapticsNotificationSuccess ();
#endif
	}
}
