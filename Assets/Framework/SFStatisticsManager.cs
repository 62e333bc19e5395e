using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Keeps the record of game statistics for the session: one record per action and id, counting
/// how often it happened, with the last value and the summed amount. Each record is also logged.
/// </summary>
public class SFStatisticsManager : SFSingleton<SFStatisticsManager>
{
	/// <summary>
	/// The statistics recorded, in the order they first happened.
	/// </summary>
	public List<SFStatisticsRecord> Records = new List<SFStatisticsRecord>();

	/// <summary>
	/// Finds or creates the manager, which then lives across level loads.
	/// </summary>
	public static void Initialize()
	{
		GetInstance();
	}

	public static SFStatisticsManager GetInstance()
	{
		return Instance;
	}

	public void RecordAction(string action, string id, int value, float amount)
	{
		SFStatisticsRecord record = Records.Find(r => r.Action == action && r.Id == id);
		if (record == null)
		{
			record = new SFStatisticsRecord { Action = action, Id = id };
			Records.Add(record);
		}

		record.Count++;
		record.Value = value;
		record.Amount += amount;
		SFDebug.Log("Statistics: " + record);
	}
}

[Serializable]
public class SFStatisticsRecord
{
	public string Action;
	public string Id;
	public int Count;
	public int Value;
	public float Amount;

	public override string ToString()
	{
		return string.Format(CultureInfo.InvariantCulture, "{0} {1} x{2} value={3} amount={4}", Action, Id, Count, Value, Amount);
	}
}
