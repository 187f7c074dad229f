/*
 * Parses the "WorldMap" text resource as XML into zones keyed by id, an ordered list of map nodes,
 * and the subset of nodes that are missions. Zones are read first because each node looks up its
 * zone by name; an unknown name throws KeyNotFoundException. A node element named "Mission"
 * becomes a mission, and any other element name becomes a cutscene. mapClouds and ships are only
 * created empty here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq;

public class WorldMapLoader {

	public List <WorldMapClouds> mapClouds;
    public List<WorldMapShip> ships;

	public Dictionary <string, MapZone> zones;
	public List <MapNode> mapNodes;
	public List <MapNodeMission> missions;

	public void Init() {
		mapClouds = new List <WorldMapClouds>();
        ships = new List<WorldMapShip>();
		zones = new Dictionary <string, MapZone>();
		mapNodes = new List <MapNode>();
		missions = new List <MapNodeMission>();

      	TextAsset textAsset = Resources.Load <TextAsset>("WorldMap");
		XDocument doc = XDocument.Parse(textAsset.text);

    	XElement zonesElement = doc.Root.Element("Zones");

    	foreach (XElement zoneElement in zonesElement.Elements()) {
			string id = zoneElement.Element("Id").Value;
			string positionString = zoneElement.Element("Position").Value;

			string[] components = positionString.Split(',');
			// Zone positions keep y as written, unlike node positions, which go through
			// GetMapPositionFromElement. Convert.ToInt32 throws on values that are not integers.
			Vector2 position = new Vector2(Convert.ToInt32(components[0]), Convert.ToInt32(components[1]));

			string mainEnemyFaction = zoneElement.Element("MainEnemyFaction").Value;

			MapZone zone = new MapZone();
			zone.Init(id, position, mainEnemyFaction);
			// A repeated id replaces the earlier zone.
			zones[id] = zone;
		}

		XElement mapNodesElement = doc.Root.Element("MapNodes");
		foreach (XElement mapNodeElement in mapNodesElement.Elements()) {

			string zoneName = mapNodeElement.Element("Zone").Value;
			MapZone zone = zones[zoneName];

			Vector2 position = GetMapPositionFromElement(mapNodeElement.Element("Position"));

            string pathSpriteFilename;

			Vector2 pathPosition;
            XElement pathToNextNodeElement = mapNodeElement.Element("PathToNextNode");
            // The path to the next node is optional; without it, the filename is null and the
            // position is zero.
            if (pathToNextNodeElement != null) {
                pathSpriteFilename = pathToNextNodeElement.Element("ImageFileName").Value;
                pathPosition = GetMapPositionFromElement(pathToNextNodeElement.Element("Position"));
            } else {
                pathSpriteFilename = null;
                pathPosition = Vector2.zero;
            }

			string nodeType = mapNodeElement.Name.LocalName;

			MapNode mapNode;

			if (nodeType == "Mission") {

				string mapId = mapNodeElement.Element("MapId").Value;

				// A literal backslash-n in the XML text becomes a real line break.
				string title = mapNodeElement.Element("Title").Value.Replace("\\n", "\n");
				string text = mapNodeElement.Element("Text").Value.Replace("\\n", "\n");

				List <float> starTimes = new List <float>();
				XElement starTimesElement = mapNodeElement.Element("StarTimes");
				foreach (XElement starElement in starTimesElement.Elements()) {

					string timeString = starElement.Value;

					string[] components = timeString.Split(':');
					// Times are read as minutes:seconds, so "1:30" becomes 90 seconds.
					float starTime = (Convert.ToInt32(components[0]) * 60) + Convert.ToInt32(components[1]);

					starTimes.Add(starTime);
				}


				string backgroundMusicFileName;
				XElement backgroundMusicElement = mapNodeElement.Element("BackgroundMusicFileName");
				// Background music is optional and stays null when absent.
				if (backgroundMusicElement != null) {
					backgroundMusicFileName = backgroundMusicElement.Value;
				} else {
					backgroundMusicFileName = null;
				}

				MapNodeMission mission = new MapNodeMission();
				mission.Init(zone, position, mapId, title, text, starTimes, backgroundMusicFileName, pathSpriteFilename, pathPosition);
				missions.Add(mission);

				mapNode = mission;

			} else {

				string cutsceneId = mapNodeElement.Element("CutsceneId").Value;

				MapNodeCutscene cutscene = new MapNodeCutscene();
				cutscene.Init(zone, position, cutsceneId, pathSpriteFilename, pathPosition);

				mapNode = cutscene;
			}
            
			mapNodes.Add(mapNode);
		}
    }

    /// <summary>
    /// Reads "x,y" and negates y to match the map's downward-negative axis, so "100,200" becomes
    /// (100, -200).
    /// </summary>
    private Vector2 GetMapPositionFromElement(XElement element) {
		string[] components = element.Value.Split(',');
		return new Vector2(Convert.ToInt32(components[0]), -Convert.ToInt32(components[1]));
	}

}
