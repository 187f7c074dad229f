/*
 * Plain data for one world-map node: its zone, position, and the image file and position of its
 * path, all set by Init.
 */
using UnityEngine;

public class MapNode
{
	public MapZone zone;
	public Vector2 position;
	public string pathImageFileName;
	public Vector2 pathPosition;
	
	public MapNode ()
	{
	}
	
	public void Init (MapZone zone, Vector2 position, string pathImageFileName, Vector2 pathPosition)
	{
		this.zone = zone;
		this.position = position;
		this.pathImageFileName = pathImageFileName;
		this.pathPosition = pathPosition;
	}
}
