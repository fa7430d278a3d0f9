/*
 * Maps game events to named sound clips played through AudioSystem.instance, each at a fixed
 * volume, with some also passing extra arguments. The static event methods call
 * AudioSystem.instance rather than the SFXPlayer instance, and Awake only records this component
 * as SFXPlayer.instance. Callers such as ScreenManager invoke these methods directly, so
 * AudioSystem.instance must already be set before any of them runs.
 */
using UnityEngine;

public class SFXPlayer : MonoBehaviour
{
	public static SFXPlayer instance;
	
	public void Awake()
	{
		SFXPlayer.instance = this;
	}
	
	
	
	
	
	/// <summary>
	/// Only 1 (forward) and -1 (backward) play a slide sound; 0, which ScreenManager passes for an
	/// instant swap, and any other value play nothing.
	/// </summary>
	public static void Transition(int dir)
	{
		if(dir == 1)
		{
			AudioSystem.instance.PlaySound("SlideForward", 0.3f);
		}
		else if(dir == -1)
		{
			AudioSystem.instance.PlaySound("SlideBack", 0.3f);
		}
	}
	
	public static void ButtonTap()
	{
		AudioSystem.instance.PlaySound("ButtonTap", 0.2f);
	}
	
	
	
	
	
	public static void OpenTutorialPane()
	{
		AudioSystem.instance.PlaySound("OpenPopup", 0.2f);
	}
	
	public static void CloseTutorialPane()
	{
		
	}
	
	
	
	public static void OpenPopup()
	{
		AudioSystem.instance.PlaySound("OpenPopup", 0.4f);
	}
	
	public static void ClosePopup()
	{
		
	}
	
	
	
	
	
	public static void Common_FoundWord()
	{
		AudioSystem.instance.PlaySound("FoundWord", 0.2f);
	}
	
	public static void Common_TapLetter()
	{
		AudioSystem.instance.PlaySound("TapLetter", 0.1f);
	}
	
	public static void Common_SubmitWord()
	{
		AudioSystem.instance.PlaySound("SubmitWord", 0.5f);
	}
	
	public static void Common_RemoveWord()
	{
		// Same clip as Common_RemoveLetter but louder, with the fourth argument 0.85 instead of
		// 0.95.
		AudioSystem.instance.PlaySound("EraseLetter", 0.2f, 0f, 0.85f);
	}
	
	public static void Common_RemoveLetter()
	{
		AudioSystem.instance.PlaySound("EraseLetter", 0.05f, 0f, 0.95f);
	}
	
	
	
	
	
	/// <summary>
	/// Levels up to 1, including zero and negatives, play ChainA and level 2 plays ChainB. From 3
	/// up ChainC plays with a fourth argument that rises 0.03 per level: level 3 gives 1.0 and
	/// level 5 gives 1.06.
	/// </summary>
	public static void Slide_PopScore(int level)
	{
		if(level <= 1)
		{
			AudioSystem.instance.PlaySound("ChainA", 0.4f);
		}
		else if(level == 2)
		{
			AudioSystem.instance.PlaySound("ChainB", 0.4f);
		}
		else
		{
			AudioSystem.instance.PlaySound("ChainC", 0.3f, 0f, 1f + ((level - 3) * 0.03f));
		}
	}
	
	/// <summary>
	/// The level argument is ignored; every call plays the same quiet ChainA.
	/// </summary>
	public static void Slide_PopLabelHitsScore(int level)
	{
		AudioSystem.instance.PlaySound("ChainA", 0.1f);
	}

	public static void Slide_MoveBoard()
	{
		AudioSystem.instance.PlaySound("SubtleHiss", 0.7f);
	}
	
	public static void Slide_CantMove()
	{
		AudioSystem.instance.PlaySound("ErrorA", 0.3f);
	}
	
	public static void Slide_NoMoreWords()
	{
		AudioSystem.instance.PlaySound("NoMoreWords", 0.5f);
	}
	
	public static void Slide_NewGame()
	{
		AudioSystem.instance.PlaySound("NewGame", 0.4f);
	}
	
	public static void Slide_ClickHint()
	{
		AudioSystem.instance.PlaySound("ShowHint", 0.25f);
	}
	
	public static void Slide_BeatBestScore()
	{
		AudioSystem.instance.PlaySound("SolvedPuzzle", 0.5f);
	}

	public static void Puzzle_WordBlocked()
	{
		AudioSystem.instance.PlaySound("ErrorA", 0.4f);
	}
	
	public static void Puzzle_Solved()
	{
		AudioSystem.instance.PlaySound("SolvedPuzzle", 0.5f);
	}
	
	public static void Puzzle_UnlockLockChime()
	{
		AudioSystem.instance.PlaySound("ChainB", 0.4f);
	}
	
	public static void Puzzle_UnlockLock()
	{
		AudioSystem.instance.PlaySound("OpenLock", 0.7f);
	}
}
