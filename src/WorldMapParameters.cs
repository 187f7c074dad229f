/*
 * Holds the world map's zoomIn flag in one lazily created shared object, built on the first
 * SharedInstance access.
 */
using UnityEngine;

public class WorldMapParameters
{
	public bool zoomIn;

	private static WorldMapParameters sharedInstance;

    //===
    public static WorldMapParameters SharedInstance
    {
        get
        {
            if (sharedInstance == null)
            {
                sharedInstance = new WorldMapParameters();
            }

            return sharedInstance;
        }
    }
}
