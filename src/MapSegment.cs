/*
 * Holds one map region's pieces, the armies moving between them and its map objects. MapPiece
 * moves armies in and out of movingArmies, checks them for enemy traffic on a path, and reads and
 * resets the border-move timer shared by all pieces. Update advances that timer and can grow every
 * piece; Run forwards to each map object.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapSegment
{
	public Map map;
	public List<MapPiece> mapPieces;
	public List<Army> movingArmies;
	public List<MapObject> mapObjects;
	public MapPiece finalMapPiece;

	// field to decide if enemy map pieces should move to the border between faction and player
	public float timeSinceLastMoveToBorder;
	public float nextMoveToBorderInterval;
	public bool victory;

	public void Init (Map map)
	{
		this.map = map;
		mapPieces = new List<MapPiece>();
		movingArmies = new List<Army>();
		mapObjects = new List<MapObject>();

		Difficulty difficulty = PlayerData.SharedInstance.GetDifficulty(map);
		// Harder settings let AI pieces push to the border more often: 8, 7 or 6 seconds. Any
		// other value leaves the default of 0.
		switch (difficulty)
		{
		case Difficulty.Normal:
			nextMoveToBorderInterval = 8;
			break;
		case Difficulty.Hard:
			nextMoveToBorderInterval = 7;
			break;
		case Difficulty.RedWedding:
			nextMoveToBorderInterval = 6;
			break;
		}
	}

	public void Run ()
	{
		foreach (MapObject mapObject in mapObjects)
		{
			mapObject.Run();
		}
	}

	/// <summary>
	/// Linear search by index field; returns null when no piece matches.
	/// </summary>
	public MapPiece GetMapPiece (int index)
	{
		foreach (MapPiece mapPiece in mapPieces)
		{
			if (mapPiece.index == index) return mapPiece;
		}

		return null;
	}

	/// <summary>
	/// A moving army of another faction on the same pieces counts as blocking.
	/// </summary>
	public bool HasEnemyArmyOnPath (Path path, Army armyToMove)
	{
		foreach (Army movingArmy in movingArmies)
		{
			if (movingArmy.currentPath != null && movingArmy.currentPath.HasSameMapPieces(path) && movingArmy.faction != armyToMove.faction)
			{
				return true;
			}
		}
		return false;
	}

	public void Update (bool growPopulation)
	{
		// The timer grows every frame, whether or not population grows.
		timeSinceLastMoveToBorder += Time.deltaTime;

		foreach (MapPiece mapPiece in mapPieces)
		{
			if (growPopulation)
			{
				mapPiece.GrowPopulation();
			}
		}
	}
}
