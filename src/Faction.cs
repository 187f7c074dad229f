/*
 * Plain data for one faction; Init stores the loaded player-control flag in both fields, so
 * defaultPlayerControlled keeps it whatever later happens to playerControlled.
 */
using UnityEngine;

public class Faction
{
	public string factionId;
	public string factionName;	
	public Color factionColor;
	public bool defaultPlayerControlled;
	public bool playerControlled;
	
	public Faction ()
	{
	}
	
	public void Init (string factionId, string factionName, Color factionColor, bool playerControlled)
	{
		this.factionId = factionId;
		this.factionName = factionName;
		this.factionColor = factionColor;
		defaultPlayerControlled = playerControlled;
		this.playerControlled = playerControlled;
	}
}
