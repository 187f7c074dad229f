using UnityEngine;

/// <summary>
/// Per-map kill and loss counters that MapPiece.HitArmy increments.
/// </summary>
public class MapStats
{
	public int enemiesKilled = 0;
	public int troopsLost = 0;
	public int archerKills = 0;
	public int warryaKills = 0;

	public MapStats ()
	{

	}
}
