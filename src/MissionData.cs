/*
 * Per-mission progress with one DifficultyData slot for each Difficulty.
 */
using System;

[Serializable]
public class MissionData
{
	public DifficultyData[] difficultiesData;

	public void Init()
	{
		// The slots start null and are filled as difficulties are played.
		difficultiesData = new DifficultyData[Enum.GetNames(typeof(Difficulty)).Length];
	}
}
