using UnityEngine;

public class GeneralUserData : ManageableData
{
	/// <summary>
	/// Values of bgState: Off hides the background, Animated scrolls it, Static shows it paused.
	/// Last is the highest, where the options cycle wraps.
	/// </summary>
	public enum bgStates
	{
		Off = 0,
		Animated = 1,
		Static = 2,
		Last = Static
	}
	
	public bool isSaved = false;
	
	public string userThemeSlug;
	
	public bool isAudioOn = true;
	public bool isHapticsOn = true;
	public bool isFullScreen = true;
	public int bgState = (int)bgStates.Animated;
	
	public GeneralUserData()
	{
		this.slug = "GeneralUserData";
	}
	
	public override void InitDefault()
	{
		this.isSaved = false;
		
		this.isAudioOn = true;
		this.isHapticsOn = true;
		this.isFullScreen = true;
		this.bgState = (int)bgStates.Animated;
		
		// Theme.current must already exist when defaults are built.
		userThemeSlug = Theme.current.slug;
	}
	
	public override void InitWithDataString(string dataString)
	{
		// Defaults come first, so fields missing from older saved JSON keep their default values.
		this.InitDefault();
		JsonUtility.FromJsonOverwrite(dataString, this);
	}
	
	public override string ToDataString()
	{
		return JsonUtility.ToJson(this, true);
	}
	
	public void Save()
	{
		// Marks this data as stored, then saves through the data manager.
		this.isSaved = true;
		
		SWCore.instance.dataManager.SaveData();
	}
}
