/*
 * Plain data: a nested playlist of strings, win and lose names, minimum difficulty and mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelList
{
	public List<List<string>> playlist;
	public string win;
	public string lose;
	public int minDifficulty;
	public GameMode mode;
}
