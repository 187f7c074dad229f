/*
 * Reads the Factions text asset from Resources as XML and builds one Faction per child of the
 * root, keyed by its Id; a repeated Id replaces the earlier entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

public class FactionLoader
{
	public Dictionary <string, Faction> factions;
	
	public FactionLoader ()
	{
	}
	
	public void Init ()
	{
		factions = new Dictionary<string, Faction> ();
		
		TextAsset file = Resources.Load<TextAsset> ("Factions");
		XDocument doc = XDocument.Parse (file.text);
		foreach (XElement el in doc.Root.Elements ())
		{
			string id = el.Element ("Id").Value;
			string name = el.Element ("Name").Value;
			string color = el.Element ("Color").Value;
			string[] colors = color.Split (new char [] {','});
			// Color holds three comma-separated 0 to 255 values, each divided by 255; "255,128,0"
			// gives red 1, green about 0.502, blue 0, with alpha 1.
			Color factionColor = new Color (System.Convert.ToSingle (colors [0]) / 255.0f, System.Convert.ToSingle (colors [1]) / 255.0f, System.Convert.ToSingle (colors [2]) / 255.0f);
			bool playerControlled = System.Convert.ToBoolean (el.Element ("PlayerControlled").Value);
			
			Faction faction = new Faction ();
			faction.Init (id, name, factionColor, playerControlled);
			factions [id] = faction;
		}
	}
}
