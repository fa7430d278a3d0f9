/*
 * Keeps per-day records keyed by a day number counted from ZERO_DAY, and turns them into and out
 * of text. The text has one key:value line per day, where the value is DayData's bit form.
 * InitWithDataString rebuilds the dictionary from that text and ToDataString writes it back.
 * GetDayData creates an empty record on demand, so looking up a day also adds it to what gets
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DailyUserData : ManageableData
{
	public static DateTime ZERO_DAY = new DateTime(2017, 8, 1);

	// Each time you complete a puzzle, this gets updated.
	public Dictionary<int, DayData> dayDatas = new Dictionary<int, DayData>();

	public DailyUserData()
	{
		this.slug = "DailyUserData";
	}

	public override void InitDefault()
	{
		this.dayDatas.Clear();
	}

	public override void InitWithDataString(string dataString)
	{
		this.dayDatas.Clear();
		// Splitting on Environment.NewLine matches what AppendLine writes in ToDataString. Lines
		// that are malformed or not integers are skipped silently, and a repeated key keeps its
		// last value.
		string[] lines = dataString.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < lines.Length; i++)
		{
			string[] keyValuePair = lines[i].Split(new char[] { ':' });
			int key;
			int value;
			if (keyValuePair.Length == 2 && int.TryParse(keyValuePair[0], out key) && int.TryParse(keyValuePair[1], out value))
			{
				DayData dayData = new DayData(key, value);
				this.dayDatas[key] = dayData;
			}
		}
	}

	public override string ToDataString()
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<int, DayData> pair in dayDatas)
		{
			sb.AppendLine(pair.Key.ToString() + ":" + pair.Value.ToBits().ToString());
		}
		return sb.ToString();
	}

	// Get the current day number.
	public int GetTodayAbsDay()
	{
		DateTime today = DateTime.Now;
		// Days counts whole days in local time, so 36 hours after ZERO_DAY gives 1.
		int todayAbsDay = (today - ZERO_DAY).Days;
		return todayAbsDay;
	}

	public DayData GetDayData(int absDay)
	{
		if (!this.dayDatas.ContainsKey(absDay))
		{
			DayData dayData = new DayData(absDay, 0);
			this.dayDatas.Add(absDay, dayData);
		}
		return this.dayDatas[absDay];
	}

	public int GetSunsEarned()
	{
		int sunsEarned = 0;
		foreach (KeyValuePair<int, DayData> pair in dayDatas)
		{
			if (pair.Value.didSolveC)
			{
				sunsEarned++;
			}
		}
		return sunsEarned;
	}
}
