using UnityEngine;

/// <summary>
/// Per-player end-of-match entry; score is kills, shown in the Killed column.
/// </summary>
public class PlayerScore
{
	public int id;
	public int score;
	public int deaths;
	public string name;
}
