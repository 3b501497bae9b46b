using System;
using UnityEngine;

/// <summary>
/// One statistic: its value in the current (or last) run, its total over all runs and its best run.
/// </summary>
[Serializable]
public class Metric : IComparable<Metric>
{
	public string name;
	// 0 regular (last, average, max), 1 counter (total only), 2 not shown in detail.
	public int type;
	public float current;
	public float summary;
	public float max;
	public int runs;

	public float GetAverage ()
	{
		if (runs == 0)
			return 0;
		return summary / runs;
	}

	// By type, then name, so counters come after the regular metrics.
	public int CompareTo (Metric other)
	{
		if (type != other.type)
			return type.CompareTo (other.type);
		return string.CompareOrdinal (name, other.name);
	}
}
