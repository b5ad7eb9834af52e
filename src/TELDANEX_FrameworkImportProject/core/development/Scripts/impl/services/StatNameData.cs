/*
 * Stats nest by name, then by category (compared with StatCatComparer), then by string tag. Each
 * StatData holds a total plus per-level and per-run maxima.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatNameData
{
	public StatName name { get; private set; }

	public StatData totals = new StatData();

	public Dictionary<StatCat,StatCatData> cats = new Dictionary<StatCat, StatCatData>(new StatCatComparer());

	public StatNameData(StatName sn)
	{
		name = sn;
	}
}

public class StatCatData
{
	public StatName name { get; private set; }
	public StatCat cat{ get; private set; }

	public Dictionary<string,StatData> tags = new Dictionary<string, StatData>();

	public StatCatData(StatName sn, StatCat sc)
	{
		name = sn;
		cat = sc;
	}
}

public class StatData
{
	public float total;
	public float maxPerLevel;
	public float maxPerRun;

	public StatData()
	{

	}

	public StatData(StatData clone)
	{
		total = clone.total;
		maxPerLevel = clone.maxPerLevel;
		maxPerRun = clone.maxPerRun;
	}

	/// <summary>
	/// Merging adds the totals but keeps the larger maximum. For example, total 5 with max 4 plus
	/// total 3 with max 2 gives total 8 with max 4.
	/// </summary>
	public void Add(StatData toAdd)
	{
		total += toAdd.total;
		maxPerLevel = Mathf.Max(maxPerLevel,toAdd.maxPerLevel);
		maxPerRun = Mathf.Max(maxPerRun,toAdd.maxPerRun);
	}
}
