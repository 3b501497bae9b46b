using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Run values and totals of every metric, kept between launches in PlayerPrefs.
/// </summary>
public class StatisticsHelper : Singleton<StatisticsHelper>
{
	public List<Metric> metrics = new List<Metric> ();

	const string prefsKey = "Statistics";
	bool isLoaded;

	void Start ()
	{
		Load ();
	}

	public void Reset ()
	{
		Load ();
		foreach (Metric metric in metrics) {
			metric.current = 0;
		}
	}

	public void UpdateMetric (string name, float value, int type)
	{
		GetOrCreate (name, type).current += value;
	}

	public void SetMetric (string name, float value, int type)
	{
		GetOrCreate (name, type).current = value;
	}

	public float GetMetricValue (string name)
	{
		Metric metric = Find (name);
		return metric == null ? 0 : metric.current;
	}

	// The run values stay as the last run's, so they are stored with the totals.
	public void Save (bool reset)
	{
		Load ();
		if (reset) {
			metrics.Clear ();
		} else {
			foreach (Metric metric in metrics) {
				metric.summary += metric.current;
				metric.runs++;
				metric.max = Mathf.Max (metric.max, metric.current);
			}
		}
		Store ();
	}

	Metric Find (string name)
	{
		Load ();
		foreach (Metric metric in metrics) {
			if (metric.name == name)
				return metric;
		}
		return null;
	}

	Metric GetOrCreate (string name, int type)
	{
		Metric metric = Find (name);
		if (metric == null) {
			metric = new Metric ();
			metric.name = name;
			metric.type = type;
			// A metric first met in a later run counts the runs before it as zeros.
			foreach (Metric other in metrics)
				metric.runs = Mathf.Max (metric.runs, other.runs);
			metrics.Add (metric);
		}
		return metric;
	}

	// One line a metric: type, current, summary, max, runs and the name last, tab separated.
	void Load ()
	{
		if (isLoaded)
			return;
		isLoaded = true;
		metrics.Clear ();
		foreach (string line in SavedLines.Load (prefsKey)) {
			string[] parts = line.Split (new char[] { '\t' }, 6);
			if (parts.Length < 6)
				continue;
			Metric metric = new Metric ();
			metric.type = int.Parse (parts [0], CultureInfo.InvariantCulture);
			metric.current = float.Parse (parts [1], CultureInfo.InvariantCulture);
			metric.summary = float.Parse (parts [2], CultureInfo.InvariantCulture);
			metric.max = float.Parse (parts [3], CultureInfo.InvariantCulture);
			metric.runs = int.Parse (parts [4], CultureInfo.InvariantCulture);
			metric.name = parts [5];
			metrics.Add (metric);
		}
	}

	void Store ()
	{
		List<string> lines = new List<string> ();
		foreach (Metric metric in metrics) {
			lines.Add (metric.type.ToString (CultureInfo.InvariantCulture) + "\t"
				+ metric.current.ToString ("R", CultureInfo.InvariantCulture) + "\t"
				+ metric.summary.ToString ("R", CultureInfo.InvariantCulture) + "\t"
				+ metric.max.ToString ("R", CultureInfo.InvariantCulture) + "\t"
				+ metric.runs.ToString (CultureInfo.InvariantCulture) + "\t"
				+ metric.name);
		}
		SavedLines.Store (prefsKey, lines);
	}
}
