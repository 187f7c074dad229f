/*
 * Builds a Map from a prefab and fills it from an XML resource named by the mission's mapId. Each
 * root child element becomes a MapSegment. Within a segment, Metadata may create an end-of-map
 * cutscene, MapPiece elements create pieces with armies or archers, Path elements link pieces in
 * both directions, and Reinforcements elements create spawners on one-way paths. Pieces are read
 * before paths and reinforcements because those look pieces up by index. For the main-screen card
 * only the first segment is created, and it has no contents.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class MapLoader
{
	public Map map;

	public void Init(GameObject parentGameObject, MapNodeMission mission, bool mainScreen, Challenge challenge)
	{
		//Shared instances
		DataManager dataManager = DataManager.SharedInstance;
		
		//Create the map gameobject
		GameObject mapGameObject = UnityEngine.Object.Instantiate(Resources.Load("Map"), Vector3.zero, Quaternion.identity) as GameObject;
		// The map built by the last Init call is exposed through this field.
		this.map = mapGameObject.GetComponent<Map>();
		this.map.Init(mission, mainScreen, challenge);
		
		//Open the XML document that defines the map properties
		TextAsset mapMetadataXml = Resources.Load<TextAsset>(mission.mapId);
		XDocument mapXml = XDocument.Parse(mapMetadataXml.text);
		foreach (XElement segmentElement in mapXml.Root.Elements())
		{
			//Map segment
			MapSegment mapSegment = new MapSegment();
			mapSegment.Init(map);
			map.mapSegments.Add(mapSegment);
	
			//Don't create map pieces, paths, or reinforcements if this is the map card on the main screen
			if (mainScreen)
			{
				// Leaves Init entirely, so on the main screen only the first segment exists and it
				// stays empty.
				return;
			}
			
			//Metadata
			XElement metadataElement = segmentElement.Element("Metadata");
			if (metadataElement != null)
			{
				this.ReadMetadata(metadataElement, mapSegment, map);
			}

			//Map pieces
			foreach (XElement mapPieceElement in segmentElement.Elements("MapPiece"))
			{
				int index;
				XElement indexElement = mapPieceElement.Element("Index");
				// A piece without an Index element gets index 0.
				if (indexElement != null)
				{
					index = Convert.ToInt32(indexElement.Value);
				}
				else
				{
					index = 0;
				}

				string factionId = mapPieceElement.Element("Faction").Value;
				// The Faction element must name a faction known to the data manager.
				Faction faction = dataManager.factions[factionId];

				Vector2 rallyPoint = PointFromElement(mapPieceElement.Element("RallyPoint"));

				XElement armySizeElement = mapPieceElement.Element("ArmySize");
				int armySize;
				if (armySizeElement != null)
				{
					// Army sizes shift by 20% in the player's favour on Normal and against the
					// player on RedWedding, truncated: 12 becomes 14 or 10, while any size under 5
					// stays the same.
					armySize = Convert.ToInt32(armySizeElement.Value);

					//Increase or decrease army size for Normal and Red Wedding
					Difficulty difficulty = PlayerData.SharedInstance.GetDifficulty(this.map);
					// Difficulties other than Normal and RedWedding keep the size from the XML.
					if (difficulty == Difficulty.Normal)
					{
						if (faction.playerControlled)
						{
							armySize += (int)(armySize*0.2f);
						}
						else
						{
							armySize -= (int)(armySize*0.2f);
						}
					}
					else if (difficulty == Difficulty.RedWedding)
					{
						if (faction.playerControlled)
						{
							armySize -= (int)(armySize*0.2f);
						}
						else
						{
							armySize += (int)(armySize*0.2f);
						}
					}
				}
				else
				{
					// Without an ArmySize element the army size is 0.
					armySize = 0;
				}

				XElement typeElement = mapPieceElement.Element("Type");
				string type;
				if (typeElement != null)
				{
					type = typeElement.Value;
				}
				else
				{
					// A piece with no Type element is a knight piece; types other than Knight and
					// Archer create nothing.
					type = "Knight";
				}

				if (type == "Knight")
				{
					//Map pieces that contain armies
					MapPiece mapPiece = map.gameObject.AddComponent<MapPiece>();
					mapPiece.Init(mapSegment, index, faction, rallyPoint, armySize, type);
					mapSegment.mapPieces.Add(mapPiece);
					
					//Add armies to the map pieces
					if (faction.factionId != "NoFaction")
					{
						// A NoFaction piece gets no army. Other factions load a prefab named by
						// the faction id plus "Army", initialized with the rally point and the
						// difficulty-adjusted size.
						GameObject armyGameObject = UnityEngine.Object.Instantiate(Resources.Load(faction.factionId+"Army"), Vector3.zero, Quaternion.identity) as GameObject;
						Army army = armyGameObject.GetComponent<Army>();
						army.Init(faction, rallyPoint, armySize);
						mapPiece.armies.Add(army);
					}
				}
				else if (type == "Archer")
				{
					//Map pieces that contain archers
					GameObject archerGameObject = UnityEngine.Object.Instantiate(Resources.Load(faction.factionId+"Archer"), Vector3.zero, Quaternion.identity) as GameObject;
					// Archer elements add nothing to mapPieces; the archer is kept among the
					// segment's map objects instead.
					Archer archer = archerGameObject.GetComponent<Archer>();
					archer.Init(mapSegment, rallyPoint, faction);
					mapSegment.mapObjects.Add(archer);
				}
			}

			//Paths
			foreach (XElement pathElement in segmentElement.Elements("Path"))
			{
				int startMapPieceIndex = Convert.ToInt32(pathElement.Element("StartMapPieceIndex").Value);
				MapPiece startMapPiece = mapSegment.GetMapPiece(startMapPieceIndex);
				int endMapPieceIndex = Convert.ToInt32(pathElement.Element("EndMapPieceIndex").Value);
				MapPiece endMapPiece = mapSegment.GetMapPiece(endMapPieceIndex);
				// The path runs from the start piece's rally point through the listed points to
				// the end piece's rally point. With rally points A and B and points P1, P2 the
				// list is A,P1,P2,B; without a Points element it is just A,B.
				List<Vector2> pathPointList = new List<Vector2>();
				XElement pointsElement = pathElement.Element("Points");
				if (pointsElement != null)
				{
					foreach (XElement pointElement in pointsElement.Elements("Point"))
					{
						Vector2 pathPoint = PointFromElement(pointElement);
						pathPointList.Add(pathPoint);
					}
				}
				pathPointList.Insert(0, startMapPiece.rallyPoint.rallyPointPosition);
				pathPointList.Add(endMapPiece.rallyPoint.rallyPointPosition);

				//Start to finish
				GameObject pathGameObject = UnityEngine.Object.Instantiate(Resources.Load("Path"), Vector3.zero, Quaternion.identity) as GameObject;
				Path path = pathGameObject.GetComponent<Path>();
				path.Init(startMapPiece, endMapPiece, pathPointList);
				startMapPiece.paths.Add(path);
				
				//Finish to start
				List<Vector2> pathReversedPointList = new List<Vector2>(pathPointList);
				pathReversedPointList.Reverse();
				pathGameObject = UnityEngine.Object.Instantiate(Resources.Load("Path"), Vector3.zero, Quaternion.identity) as GameObject;
				path = pathGameObject.GetComponent<Path>();
				path.Init(endMapPiece, startMapPiece, pathReversedPointList);
				endMapPiece.paths.Add(path);
			}
			
			//Reinforcements
			foreach (XElement reinforcementsElement in segmentElement.Elements("Reinforcements"))
			{
				string factionId = reinforcementsElement.Element("FactionId").Value;
				Faction faction = dataManager.factions[factionId];

				XElement pathElement = reinforcementsElement.Element("Path");
				int endMapPieceIndex = Convert.ToInt32(pathElement.Element("EndMapPieceIndex").Value);
				MapPiece endMapPiece = mapSegment.GetMapPiece(endMapPieceIndex);
				List<Vector2> pathPointList = new List<Vector2>();
				XElement pointsElement = pathElement.Element("Points");
				if (pointsElement != null)
				{
					foreach (XElement pointElement in pointsElement.Elements("Point"))
					{
						Vector2 pathPoint = PointFromElement(pointElement);
						pathPointList.Add(pathPoint);
					}
				}
				// Reinforcement paths have no start piece: they begin at the first listed point
				// and end at the target piece's rally point.
				pathPointList.Add(endMapPiece.rallyPoint.rallyPointPosition);
				
				GameObject pathGameObject = UnityEngine.Object.Instantiate(Resources.Load("Path"), Vector3.zero, Quaternion.identity) as GameObject;
				Path path = pathGameObject.GetComponent<Path>();
				path.Init(null, endMapPiece, pathPointList);

				// Interval and ArmySize are required here, and this army size is not adjusted for
				// difficulty.
				int interval = Convert.ToInt32(reinforcementsElement.Element("Interval").Value);
				int armySize = Convert.ToInt32(reinforcementsElement.Element("ArmySize").Value);

				GameObject reinforcementsGameObject = UnityEngine.Object.Instantiate(Resources.Load("Reinforcements"), Vector3.zero, Quaternion.identity) as GameObject;
				Reinforcements reinforcements = reinforcementsGameObject.GetComponent<Reinforcements>();
				reinforcements.Init(faction, mapSegment, path, interval, armySize);
				mapSegment.mapObjects.Add(reinforcements);
			}
		}
	}

	private Vector2 PointFromElement(XElement element)
	{
		// Parses "x,y" and negates y, e.g. "120,45" becomes (120, -45).
		string[] xy = element.Value.Split(',');
		return new Vector2(Convert.ToSingle(xy[0]), -Convert.ToSingle(xy[1]));
	}

	private void ReadMetadata(XElement metadataElement, MapSegment mapSegment, Map map)
	{
		//End animation
		XElement endAnimationElement = metadataElement.Element ("EndAnimation");
		// Cutscenes are created only for maps without a challenge.
		if (endAnimationElement != null && map.challenge == null)
		{
			//Knights
			List<AnimationKnight> knights = new List<AnimationKnight>();
			foreach (XElement element in endAnimationElement.Element ("Knights").Elements())
			{
				string factionId = element.Element ("FactionId").Value;
				List<Vector2> startPath = new List<Vector2>();
				foreach (XElement pathPointElement in element.Element ("StartPath").Elements("Point"))
				{
					startPath.Add (PointFromElement (pathPointElement));
				}
				List<Vector2> endPath = new List<Vector2>();
				foreach (XElement pathPointElement in element.Element ("EndPath").Elements("Point"))
				{
					endPath.Add (PointFromElement (pathPointElement));
				}
				Vector2 talkingPosition = PointFromElement (element.Element ("TalkingPosition"));
				// Shifts by 284 and 160 and undoes the y negation from PointFromElement: "16,40"
				// parses to (16, -40) and becomes (300, -120).
				talkingPosition = new Vector2(284+talkingPosition.x, -160-talkingPosition.y);
				GameObject knightGameObject = UnityEngine.Object.Instantiate(Resources.Load(factionId+"Knight"), Vector3.zero, Quaternion.identity) as GameObject;
				AnimationKnight knight = knightGameObject.GetComponent<AnimationKnight>();
				knight.Init(factionId, false, startPath, talkingPosition, endPath);
				knights.Add(knight);
			}

			//Dialogue
			List<MapEndAnimationDialogueLine> dialogueLines = new List<MapEndAnimationDialogueLine>();
			// Each dialogue element supplies the speaking faction, the text and how long it stays
			// on screen; element order is speaking order.
			foreach (XElement element in endAnimationElement.Element ("Dialogue").Elements())
			{
				string factionId = element.Element ("FactionId").Value;
				string line = element.Element ("Line").Value;
				float duration = Convert.ToSingle (element.Element ("Duration").Value);
				MapEndAnimationDialogueLine dialogueLine = new MapEndAnimationDialogueLine();
				dialogueLine.Init (factionId, line, duration);
				dialogueLines.Add (dialogueLine);
			}

			GameObject mapEndAnimationGameObject = UnityEngine.Object.Instantiate(Resources.Load("MapEndAnimation"), Vector3.zero, Quaternion.identity) as GameObject;
			MapEndAnimation mapEndAnimation = mapEndAnimationGameObject.GetComponent<MapEndAnimation>();
			mapEndAnimation.Init(mapSegment, knights, dialogueLines);
			mapSegment.mapObjects.Add(mapEndAnimation);
		}
	}
}
