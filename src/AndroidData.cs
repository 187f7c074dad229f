/*
 * Lazily builds a single shared instance from the "AndroidData" XML text asset in Resources. It
 * maps each leaderboard's and achievement's Id element to its AndroidId element, and PlayerData
 * uses these maps to turn its own names into Google Play ids.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Collections.Generic;

public class AndroidData
{
	#region Singleton
	
	private static AndroidData sharedInstance;
	
	public static AndroidData SharedInstance
	{
		get
		{
			if (sharedInstance == null)
			{
				sharedInstance = new AndroidData();
				sharedInstance.Init();
			}
			return sharedInstance;
		}
	}
	
	#endregion

	public Dictionary<string, string> leaderboardIds;
	public Dictionary<string, string> achievementIds;

	private void Init()
	{
		//Parse XML
		TextAsset asset = Resources.Load<TextAsset>("AndroidData");
		XDocument xmlContent = XDocument.Parse(asset.text); 
		
		// Leaderboards
		leaderboardIds = new Dictionary<string, string>();
		XElement leaderboardsXML = xmlContent.Root.Element("Leaderboards");
		foreach (XElement xml in leaderboardsXML.Elements())
		{
			// The indexer assignment means a duplicate Id keeps the last entry instead of
			// throwing. Every child element must have both Id and AndroidId.
			leaderboardIds[xml.Element("Id").Value] = xml.Element("AndroidId").Value;
		}

		// Achievements
		achievementIds = new Dictionary<string, string>();
		XElement achievementsXML = xmlContent.Root.Element("Achievements");
		foreach (XElement xml in achievementsXML.Elements())
		{
			achievementIds[xml.Element("Id").Value] = xml.Element("AndroidId").Value;
		}
	}
}
