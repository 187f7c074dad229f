/*
 * A map region with an id, a position and a main enemy faction id.
 */
using UnityEngine;

public class MapZone
{
	public string id;
	public string mainEnemyFactionId;
	public Vector2 position;
	
	public void Init(string id, Vector2 position, string mainEnemyFactionId)
	{
		this.id = id;
		this.position = position;
		this.mainEnemyFactionId = mainEnemyFactionId;
	}
}
