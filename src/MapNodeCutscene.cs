/*
 * Map node that refers to a cutscene by id, on top of the base node setup.
 */
using UnityEngine;

public class MapNodeCutscene : MapNode
{
	public string cutsceneId;

	public void Init(MapZone mapZone, Vector2 position, string cutsceneId, string pathImageFileName, Vector2 pathPosition)
	{
		Init(mapZone, position, pathImageFileName, pathPosition);
		this.cutsceneId = cutsceneId;
	}
}
