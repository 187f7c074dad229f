/*
 * Holds the game's shared data in one lazily built instance: the first SharedInstance access loads
 * factions and world-map contents through FactionLoader and WorldMapLoader, then builds the
 * challenge list from missions looked up by map id. Callers reach every list through
 * SharedInstance, and GetMission is the lookup that ties each challenge to its mission.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataManager
{
	/// <summary>
	/// These lists and the faction dictionary are the loaders' own objects, assigned by reference
	/// in Init.
	/// </summary>
	public List<WorldMapClouds> mapClouds;
	public List<WorldMapShip> ships;
	public List<MapNode> mapNodes;
	public List<MapNodeMission> missions;
	public Dictionary <string, Faction> factions;
	public List<Challenge> challenges;
	/// <summary>
	/// Backing field for SharedInstance; null until the first access.
	/// </summary>
	private static DataManager sharedInstance;
	
	/// <summary>
	/// Creates and initialises the instance on first use, then calls CreateChallenges on every
	/// access; after the first build that call returns at once because challenges is no longer
	/// null.
	/// </summary>
	public static DataManager SharedInstance
	{
		get
		{
			if (sharedInstance == null)
			{
				sharedInstance = new DataManager ();
				sharedInstance.Init ();
			}
			
			sharedInstance.CreateChallenges ();
			
			return sharedInstance;
		}
	}
	
	/// <summary>
	/// Builds 24 challenges, ids ch1 to ch24 each once, in a fixed list order that is not their
	/// numeric order. Each Init gets an id, the mission from GetMission, a Difficulty and, for most
	/// types, one or two extra values whose meaning lies in the challenge classes.
	/// </summary>
	private void CreateChallenges ()
	{
		if (challenges != null)
			return;
		
		// The list is assigned before any SharedInstance call below; those calls re-enter the
		// getter, which runs CreateChallenges again, and the non-null list makes that nested call
		// return instead of recursing without end.
		challenges = new List<Challenge> ();
		
		// FlagChallenge and ArcherChallenge are set up through the three-argument Init on the
		// Challenge variable; the other types are cast with as to reach their own longer Init.
		Challenge newChallenge = new FlagChallenge ();
		newChallenge.Init ("ch1", SharedInstance.GetMission ("Map3"), Difficulty.Normal);
		challenges.Add (newChallenge);
		
		newChallenge = new FactionChallenge ();
		(newChallenge as FactionChallenge).Init ("ch2", SharedInstance.GetMission ("Map7"), Difficulty.RedWedding, "Talbot");
		challenges.Add (newChallenge);
		
		newChallenge = new FactionChallenge ();
		(newChallenge as FactionChallenge).Init ("ch4", SharedInstance.GetMission ("Map5"), Difficulty.Hard, "Boiler");
		challenges.Add (newChallenge);

		newChallenge = new TroopChallenge ();
		(newChallenge as TroopChallenge).Init ("ch3", SharedInstance.GetMission ("Map7"), Difficulty.Normal, 120);
		challenges.Add (newChallenge);
		
		newChallenge = new TroopChallenge ();
		(newChallenge as TroopChallenge).Init ("ch12", SharedInstance.GetMission ("Map8"), Difficulty.Hard, 160);
		challenges.Add (newChallenge);
		
		newChallenge = new DefeatChallenge ();
		(newChallenge as DefeatChallenge).Init ("ch13", SharedInstance.GetMission ("Map12"), Difficulty.RedWedding, 1, 0);
		challenges.Add (newChallenge);
		
		newChallenge = new FactionChallenge ();
		(newChallenge as FactionChallenge).Init ("ch16", SharedInstance.GetMission ("Map11"), Difficulty.Normal, "Talbot");
		challenges.Add (newChallenge);
		
		newChallenge = new DefeatChallenge ();
		(newChallenge as DefeatChallenge).Init ("ch17", SharedInstance.GetMission ("Map2"), Difficulty.RedWedding, 1, 5);
		challenges.Add (newChallenge);
		
		newChallenge = new FactionChallenge ();
		(newChallenge as FactionChallenge).Init ("ch21", SharedInstance.GetMission ("Map13"), Difficulty.Normal, "Talbot");
		challenges.Add (newChallenge);
		
		newChallenge = new FactionChallenge ();
		(newChallenge as FactionChallenge).Init ("ch19", SharedInstance.GetMission ("Map2"), Difficulty.Normal, "Talbot");
		challenges.Add (newChallenge);
		
		newChallenge = new FlagChallenge ();
		newChallenge.Init ("ch9", SharedInstance.GetMission ("Map9"), Difficulty.Normal);
		challenges.Add (newChallenge);
		
		newChallenge = new TroopChallenge ();
		(newChallenge as TroopChallenge).Init ("ch10", SharedInstance.GetMission ("Map4"), Difficulty.Hard, 160);
		challenges.Add (newChallenge);
		
		newChallenge = new FlagChallenge ();
		newChallenge.Init ("ch11", SharedInstance.GetMission ("Map13"), Difficulty.Normal);
		challenges.Add (newChallenge);
		
		newChallenge = new TroopChallenge ();
		(newChallenge as TroopChallenge).Init ("ch14", SharedInstance.GetMission ("Map10"), Difficulty.Normal, 300);
		challenges.Add (newChallenge);
		
		newChallenge = new FlagChallenge ();
		newChallenge.Init ("ch15", SharedInstance.GetMission ("Map12"), Difficulty.Normal);
		challenges.Add (newChallenge);
		
		newChallenge = new FactionChallenge ();
		(newChallenge as FactionChallenge).Init ("ch18", SharedInstance.GetMission ("Map10"), Difficulty.Hard, "Boiler");
		challenges.Add (newChallenge);
		
		newChallenge = new DefeatChallenge ();
		(newChallenge as DefeatChallenge).Init ("ch22", SharedInstance.GetMission ("Map5"), Difficulty.RedWedding, 0, 40);
		challenges.Add (newChallenge);
		
		newChallenge = new FactionChallenge ();
		(newChallenge as FactionChallenge).Init ("ch23", SharedInstance.GetMission ("Map15"), Difficulty.Normal, "Talbot");
		challenges.Add (newChallenge);
		
		newChallenge = new TroopChallenge ();
		(newChallenge as TroopChallenge).Init ("ch5", SharedInstance.GetMission ("Map13"), Difficulty.Normal, 150);
		challenges.Add (newChallenge);
		
		newChallenge = new FlagChallenge ();
		newChallenge.Init ("ch6", SharedInstance.GetMission ("Map5"), Difficulty.Hard);
		challenges.Add (newChallenge);
		
		newChallenge = new TroopChallenge ();
		(newChallenge as TroopChallenge).Init ("ch7", SharedInstance.GetMission ("Map15"), Difficulty.Normal, 180);
		challenges.Add (newChallenge);
		
		newChallenge = new FlagChallenge ();
		newChallenge.Init ("ch20", SharedInstance.GetMission ("Map14"), Difficulty.Normal);
		challenges.Add (newChallenge);
		
		newChallenge = new ArcherChallenge ();
		newChallenge.Init ("ch24", SharedInstance.GetMission ("Map4"), Difficulty.Normal);
		challenges.Add (newChallenge);
		
		newChallenge = new TroopChallenge ();
		(newChallenge as TroopChallenge).Init ("ch8", SharedInstance.GetMission ("Map11"), Difficulty.Hard, 200);
		challenges.Add (newChallenge);
	}
	
	/// <summary>
	/// Factions load before the world map; the getter runs this before CreateChallenges, so
	/// missions is filled when GetMission is first used.
	/// </summary>
	private void Init ()
	{
		FactionLoader factionLoader = new FactionLoader ();
		factionLoader.Init ();
		factions = factionLoader.factions;
		
		WorldMapLoader mapLoader = new WorldMapLoader ();
		mapLoader.Init ();
		mapClouds = mapLoader.mapClouds;
		ships = mapLoader.ships;
		mapNodes = mapLoader.mapNodes;
		missions = mapLoader.missions;
	}
	
	/// <summary>
	/// Linear search returning the first mission whose mapId matches, or null if none does, and
	/// that null is then passed on to the challenge's Init.
	/// </summary>
	public MapNodeMission GetMission (string mapId)
	{
		foreach (MapNodeMission node in missions)
		{
			if (node.mapId == mapId)
			{
				return node;
			}
		}
		
		return null;
	}
}
