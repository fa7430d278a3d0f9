using System.Collections.Generic;
using UnityEngine;

// Unity can't serialize Dictionary's directly. 
// To work around this, extend the Dictionary class and 
// implement the serialization callbacks on this class to store 
// the deserialized values.
[System.Serializable]
public class StringDict : Dictionary<string, string>, ISerializationCallbackReceiver
{
	[SerializeField]
	List<string> keys = new List<string>();

	[SerializeField]
	List<string> vals = new List<string>();

	public void OnBeforeSerialize()
	{
		keys.Clear();
		vals.Clear();
		foreach(KeyValuePair<string,string> pair in this)
		{
			keys.Add(pair.Key);
			vals.Add(pair.Value);
		}
	}

	// load dictionary from lists
	public void OnAfterDeserialize()
	{
		// A duplicate key keeps the later value; if vals is shorter than keys, indexing throws.
		this.Clear();
		for(int i = 0; i < keys.Count; i++)
		{
			this[keys[i]] = vals[i];
		}
	}
}
