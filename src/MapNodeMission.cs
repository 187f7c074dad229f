/*
 * Map node for a playable mission, with its map id, texts, music and star time limits.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapNodeMission : MapNode
{
	public string mapId;
	public string title;
	public string text;
	/// <summary>
	/// In PlayerData, a time within entry i earns 3 - i stars, so the entries go from fastest to
	/// slowest.
	/// </summary>
	public List<float> starTimes;
	public string backgroundMusicFileName;

	public void Init(MapZone mapZone, Vector2 position, string mapId, string title, string text, List<float> starTimes, string backgroundMusicFileName, string pathImageFileName, Vector2 pathPosition)
	{
		Init(mapZone, position, pathImageFileName, pathPosition);
		this.mapId = mapId;
		this.title = title;
		this.text = text;
		this.starTimes = starTimes;
		this.backgroundMusicFileName = backgroundMusicFileName;
	}
}
