/*
 * Persists a fixed set of ManageableData objects to one text file per slug under the persistent
 * data path, with an _alt copy as backup. Callers mark changes with SaveData or SaveDataSoon and
 * must call Update each frame, which writes the file once the countdown reaches zero and a save is
 * pending. Each object is written as a section made of five dashes, its slug, a newline and its
 * data string. Loading splits on the dashes, matches sections by slug, and falls back to defaults
 * for objects with no section or for an empty file.
 */
using UnityEngine;
using System;
using System.Text;
using System.IO;

public class DataManager {
	public float SAVE_TIME = 3f;

	protected float _timeUntilSave;
	protected ManageableData[] _manageableDatas;

	public string slug;
	public bool shouldSaveToCloud;
	public bool wasDataCorrupt;
	public int saveCount;

	public bool needsSave;

	public DataManager(string slug, params ManageableData[] manageableDatas) {
		this.slug = slug;
		_manageableDatas = manageableDatas;
		_timeUntilSave = SAVE_TIME;
	}

	public void LoadDefaults() {
		MBUtils.Log("Loading defaults for DataManager: " + slug);
		for (int i = 0; i < _manageableDatas.Length; i++) {
			_manageableDatas[i].InitDefault();
		}
	}

	/// <summary>
	/// A new countdown starts only when the old one has run out, so repeated calls don't postpone
	/// the write; with SAVE_TIME 3 and 2 seconds left, the write still happens 2 seconds later.
	/// </summary>
	public void SaveData() {
		needsSave = true;
		if (_timeUntilSave <= 0) {
			_timeUntilSave = SAVE_TIME;
		}
	}

	/// <summary>
	/// A zero timer makes the next Update write; nothing is written in this call.
	/// </summary>
	public void SaveDataSoon() {
		needsSave = true;
		_timeUntilSave = 0;
	}

	public void SaveDataNow() {
		needsSave = false;
		SaveDataToFile();
	}

	public void Update() {
		// With nothing pending the timer keeps going negative, so SaveData restarts it instead of
		// writing at once.
		_timeUntilSave -= Time.deltaTime;
		if (_timeUntilSave <= 0 && needsSave) {
			needsSave = false;
			SaveDataToFile();
		}
	}

	/// <summary>
	/// Reads the main file unless the alt file is asked for or the main file is missing; a missing
	/// alt file leaves the string empty, which loads defaults.
	/// </summary>
	public void LoadDataFromFile(bool shouldLoadAltFile) {
		string dataString = "";
		string filePath = Application.persistentDataPath + Path.DirectorySeparatorChar + slug + ".data";
		bool loadedFromAltFile = false;
		if (!shouldLoadAltFile && File.Exists(filePath)) {
			dataString = File.ReadAllText(filePath);
		} else {
			loadedFromAltFile = true;
			string altFilePath = Application.persistentDataPath + Path.DirectorySeparatorChar + slug + "_alt.data";
			if (File.Exists(altFilePath)) {
				dataString = File.ReadAllText(altFilePath);
			}
		}
		LoadDataFromString(dataString, loadedFromAltFile);
	}

	public void LoadDataFromString(string dataString, bool loadedFromAltFile) {
		// Empty input counts as corrupt and resets every object to defaults.
		if (dataString == null || dataString == "") {
			wasDataCorrupt = true;
			MBUtils.Log("Loading defaults for " + slug);
			LoadDefaults();
			return;
		}
		// RemoveEmptyEntries drops the empty piece before the leading dashes, so text from
		// GetSaveDataString yields one entry per section.
		string[] savedData = dataString.Split(new string[] { "-----" }, StringSplitOptions.RemoveEmptyEntries);
		if (savedData.Length == 0) {
			wasDataCorrupt = true;
			MBUtils.Log("couldn't deserialize " + dataString);
			LoadDefaults();
			return;
		}
		MBUtils.Log("loading " + slug);
		for (int i = 0; i < _manageableDatas.Length; i++) {
			ManageableData manageableData = _manageableDatas[i];
			string dataForManageableData = null;
			for (int j = 0; j < savedData.Length; j++) {
				string aSavedData = savedData[j];
				// Matches the slug and the newline after it, so a section cut short is skipped; if
				// several sections match, the last one wins.
				if (aSavedData.StartsWith(manageableData.slug + Environment.NewLine, StringComparison.Ordinal)) {
					// Remove slug and the carraige return from the custom data
					dataForManageableData = aSavedData.Substring(manageableData.slug.Length + Environment.NewLine.Length);
				}
			}
			if (dataForManageableData != null) {
				manageableData.InitWithDataString(dataForManageableData);
			} else {
				// Objects with no matching section get defaults rather than keeping their old
				// state.
				manageableData.InitDefault();
			}
		}
		// A load from the main file copies its unchanged text to the alt file as a backup.
		if (!loadedFromAltFile) {
			// If we didn't just load from the alt file, save to it now.
			MBUtils.Log("Loaded save file successfully. Creating backup Alt file.");
			SaveDataStringToFile(dataString, true);
		}
	}

	public string GetSaveDataString() {
		StringBuilder saveDataString = new StringBuilder();
		for (int i = 0; i < _manageableDatas.Length; i++) {
			ManageableData manageableData = _manageableDatas[i];
			// For slug a with data x this appends the dashes, a, a newline, x and a newline; on
			// load the data string is x plus that trailing newline.
			saveDataString.Append("-----");
			saveDataString.Append(manageableData.slug);
			saveDataString.AppendLine();
			saveDataString.Append(manageableData.ToDataString());
			saveDataString.AppendLine();
		}
		return saveDataString.ToString();
	}

	public void SaveDataStringToFile(string dataString, bool writeToAltFile) {
		string altSuffix = (writeToAltFile ? "_alt" : "");
		string filePath = Application.persistentDataPath + Path.DirectorySeparatorChar + slug + altSuffix + ".data";
		MBUtils.Log("DataManager: saving to '" + filePath + "'");
		File.WriteAllText(filePath, dataString);
	}

	public void SaveDataToFile() {
		needsSave = false;
		saveCount++;
		// Resetting the countdown here also covers direct calls through SaveDataNow.
		_timeUntilSave = SAVE_TIME;
		string dataString = GetSaveDataString();
		SaveDataStringToFile(dataString, false);
	}

	/// <summary>
	/// Files are deleted first and objects then reset in memory; nothing is written until the next
	/// save.
	/// </summary>
	public void Reset() {
		Clear();
		for (int i = 0; i < _manageableDatas.Length; i++) {
			_manageableDatas[i].InitDefault();
		}
	}

	public void Clear() {
		// Remove any user made puzzle data
		if (Directory.Exists(PuzzlePack.GetRootDayFolderPath())) {
			// The true flag deletes the folder with all its contents.
			Directory.Delete(PuzzlePack.GetRootDayFolderPath(), true);
		}

		string filePath = Application.persistentDataPath + Path.DirectorySeparatorChar + slug + ".data";
		if (File.Exists(filePath)) {
			MBUtils.Log("deleting " + filePath);
			File.Delete(filePath);
		}
		string altFilePath = Application.persistentDataPath + Path.DirectorySeparatorChar + slug + "_alt.data";
		if (File.Exists(altFilePath)) {
			MBUtils.Log("deleting " + altFilePath);
			File.Delete(altFilePath);
		}
	}
}
