/*
 * No-op hooks that DataManager calls to default, load and save one slug's data.
 */
using System;
using UnityEngine;

public class ManageableData {
	// Used to load/save data properly.
	[NonSerialized]
	public String slug;

	public virtual void InitDefault() {
	}

	public virtual void InitWithDataString(string dataString) {
	}

	public virtual string ToDataString() {
		return "";
	}
}
