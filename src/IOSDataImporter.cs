/*
 * Imports player progress from the iOS side on the first run, when no PlayerData has been created
 * in memory yet. It takes a JSON string from a native function, builds fresh PlayerData from it
 * and installs that as the shared instance. The new data is not written to disk here; it is
 * written by the next PlayerData call that saves.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

public class IOSDataImporter
{
	[DllImport("__Internal")] static extern string GetIOSPlayerDataJSON();

	public static void FillExistingPlayerData()
	{
		if (PlayerData.HasData()) { return; }

		string jsonData = GetIOSPlayerDataJSON();
		if (jsonData == null) { return; }

		// Every key other than "Difficulty" must hold a JSON object, because the cast to Hashtable
		// runs before the key is checked.
		Hashtable table = (Hashtable)MiniJSON.jsonDecode(jsonData);
		PlayerData playerData = new PlayerData();
		playerData.Init();

		foreach (string key in table.Keys)
		{
			if (key == "Difficulty")
			{
				// The string must match a Difficulty name exactly, or Enum.Parse throws.
				playerData.currentDifficulty = (Difficulty)Enum.Parse(typeof(Difficulty), (string)table[key]);
				continue;
			}
			
			Hashtable data = (Hashtable)table[key];
			// Mission keys are matched by mapId to a DataManager mission. That mission's list
			// index is also its slot in missionsData.
			if (key.StartsWith("Map") || key.StartsWith("Tutorial"))
			{
				// If no mission matches, missionIndex ends equal to Count, and the key is ignored.
				int missionIndex = 0;
				for (; missionIndex < DataManager.SharedInstance.missions.Count; missionIndex++)
				{
					MapNodeMission mission = DataManager.SharedInstance.missions[missionIndex];
					if (mission.mapId == key)
					{
						break;
					}
				}
				if (missionIndex == DataManager.SharedInstance.missions.Count) { continue; }
				MissionData missionData = new MissionData();
				missionData.Init();
				foreach (Difficulty difficulty in Enum.GetValues(typeof(Difficulty)))
				{
					// Difficulties missing from the JSON leave their slot null, which PlayerData
					// treats as never played.
					if (data.ContainsKey(difficulty.ToString()))
					{
						Hashtable difficultyData = (Hashtable)data[difficulty.ToString()];
						DifficultyData difficultyDataObj = new DifficultyData();
						difficultyDataObj.Init();
						difficultyDataObj.bestTime = Convert.ToSingle(difficultyData["BestTime"]);
						difficultyDataObj.stars = Convert.ToInt32(difficultyData["Stars"]);
						missionData.difficultiesData[(int)difficulty] = difficultyDataObj;
					}
				}
				playerData.missionsData[missionIndex] = missionData;
			}
			else if (key.StartsWith("ch"))
			{
				// The value of a challenge key is not read. The key only marks the challenge with
				// the same id as completed.
				foreach (ChallengeData challengeData in playerData.challengesData)
				{
					if (challengeData.id == key)
					{
						challengeData.completed = true;
					}
				}
			}
			else if (key == "Settings")
			{
				playerData.musicVolume = Convert.ToSingle(data["BackgroundMusicVolume"]);
				playerData.effectsVolume = Convert.ToSingle(data["EffectsVolume"]);
			}
		}

		PlayerData.SharedInstance = playerData;
	}
}
