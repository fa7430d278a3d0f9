/*
 * Stores a slide game's progress and tutorial state as JSON through the ManageableData overrides.
 * Save copies the live values from a SlideScreen, encoding the board as one character per cell,
 * then calls the shared data manager's SaveData. InitWithDataString resets everything to defaults
 * before overwriting, so any field missing from the stored JSON keeps its default value.
 */
using System;
using System.Text;
using UnityEngine;

public class SlideUserData : ManageableData
{
	public bool isSaved = false;

	public bool isTutorialOn = true;
	public int bestScore;
	public int bestScore1;
	
	public int tutorialStep;
	public bool tutorialStepInProgress;
	public bool hasCompletedTutorial;
	
	public string boardLetters;
	public string futureLetters;
	public int moveCount;
	public int moveIndex;
	public int wordCount;
	public int letterCount;
	public int numBonusFound;
	public int score;
	
	public int lettersUntilVowel;
	public int lettersUntilNumber;
	
	public bool isThisGameBest;
	
	public bool isGameOver;
	
	public int version;
	
	public SlideUserData()
	{
		this.slug = "SlideUserData";
	}
	
	public override void InitDefault()
	{
		this.isSaved = false;
		
		this.isTutorialOn = true;
		this.tutorialStep = 0;
		this.tutorialStepInProgress = false;
		this.hasCompletedTutorial = false;
		
		this.boardLetters = string.Empty;
		this.futureLetters = string.Empty;
		this.moveCount = 0;
		this.moveIndex = -1;
		this.wordCount = 0;
		this.bestScore = 0;
		this.bestScore1 = 0;
		this.letterCount = 0;
		this.numBonusFound = 0;
		// New data is tagged version 1; only data loaded without a version key is marked 0.
		this.version = 1;
		
		this.score = 0;
		this.lettersUntilVowel = 0;
		this.lettersUntilNumber = 0;
		
		this.isGameOver = false;
	}
	
	public override void InitWithDataString(string dataString)
	{
		this.InitDefault();
		// Checked before parsing because FromJsonOverwrite would leave the default 1 in place when
		// the key is absent; such data is then marked version 0.
		var isOld = !dataString.Contains("version");
		JsonUtility.FromJsonOverwrite(dataString, this);
		if(isOld)
		{
			this.version = 0;
		}
	}
	
	public override string ToDataString()
	{
		return JsonUtility.ToJson(this, true);
	}
	
	public void Save(SlideScreen slideScreen)
	{
		this.isSaved = true;
		
		var sb = new StringBuilder(slideScreen.cells.Count);
		for(var i = 0; i < slideScreen.cells.Count; i++)
		{
			var cell = slideScreen.cells[i];
			if(cell.chip != null)
			{
				// Each occupied cell contributes the first character of its chip's letter and each
				// empty cell contributes '~', so the string length equals cells.Count. For
				// example, cells A, empty, B give "A~B".
				sb.Append(cell.chip.letter[0]);
			}
			else
			{
				sb.Append('~');
			}
		}
		
		this.boardLetters = sb.ToString();
		
		this.isTutorialOn = slideScreen.isTutorialOn;
		this.tutorialStep = slideScreen.tutorialStep;
		this.tutorialStepInProgress = slideScreen.tutorialStepInProgress;
		this.hasCompletedTutorial = slideScreen.hasCompletedTutorial;
		this.moveCount = slideScreen.moveCount;
		this.moveIndex = slideScreen.slideProgress.moveIndex;
		this.wordCount = slideScreen.wordCount;
		this.letterCount = slideScreen.letterCount;
		this.numBonusFound = slideScreen.numBonusFound;
		this.score = slideScreen.score;
		this.lettersUntilVowel = slideScreen.lettersUntilVowel;
		this.lettersUntilNumber = slideScreen.lettersUntilNumber;
		
		this.futureLetters = slideScreen.futureLetters;
		
		this.isGameOver = slideScreen.isGameOver;
		
		this.version = slideScreen.version;
		// SaveData is called only after every field above has been copied from the screen.
		SWCore.instance.dataManager.SaveData();
	}
}
