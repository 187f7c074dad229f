/*
 * Keeps the player's progress and settings as one shared instance, stored with BinaryFormatter in
 * PlayerData.gd under the persistent data path. missionsData and challengesData follow the order
 * of DataManager's mission and challenge lists by index. A null mission entry means that mission
 * was never completed. Gameplay calls OnMissionCompleted, OnChallengeCompleted and the setters,
 * and each one rewrites the whole file. Completions also report achievements and leaderboard
 * scores to Google Play, with names turned into ids through AndroidData.
 */
using System;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SocialPlatforms;

[Serializable]
public class PlayerData
{
	#region Singleton
	
	private static PlayerData sharedInstance = null;
	
	/// <summary>
	/// On first access, loads PlayerData.gd if it exists. Otherwise, or when the file cannot be
	/// read, it builds and saves fresh data.
	/// </summary>
	public static PlayerData SharedInstance
	{
		get
		{
			if (sharedInstance == null)
			{
				if (File.Exists(Application.persistentDataPath + "/PlayerData.gd"))
				{
					BinaryFormatter bf = new BinaryFormatter();
					bf.Binder = new PlayerDataBinder();
					FileStream file = File.Open(Application.persistentDataPath + "/PlayerData.gd", FileMode.Open);
					try
					{
						sharedInstance = (PlayerData)bf.Deserialize(file);
					}
					catch (SerializationException)
					{
						// A corrupt save, or one holding a type the binder refuses, gives way to fresh
						// data below.
					}
					finally
					{
						file.Close();
					}
				}

				if (sharedInstance == null)
				{
					sharedInstance = new PlayerData();
					sharedInstance.Init();
					sharedInstance.Save();
				}
			}
			return sharedInstance;
		}
		set
		{
			sharedInstance = value;
		}
	}
	
	/// <summary>
	/// True only when an instance is already held in memory. It does not check whether the file
	/// exists.
	/// </summary>
	public static bool HasData()
	{
		return (sharedInstance != null);
	}
	
	#endregion

	private sealed class PlayerDataBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// Types are looked up only in PlayerData's own assembly. Array types are checked by
			// element type, so MissionData[] passes. Anything else, including unknown names,
			// throws SerializationException, which the getter catches and treats as a corrupt
			// save.
			Type type = typeof(PlayerData).Assembly.GetType(typeName);
			Type elementType = (type != null && type.IsArray) ? type.GetElementType() : type;
			if (elementType == typeof(PlayerData) || elementType == typeof(MissionData) || elementType == typeof(DifficultyData) || elementType == typeof(ChallengeData) || elementType == typeof(Difficulty))
			{
				return type;
			}
			throw new SerializationException("Unexpected type in player data: " + typeName);
		}
	}

	public float effectsVolume;
	public float musicVolume;
	
	public Difficulty currentDifficulty;
	public MissionData[] missionsData;
	public ChallengeData[] challengesData;

	public void Init()
	{
		effectsVolume = 1f;
		musicVolume = 1f;
		missionsData = new MissionData[DataManager.SharedInstance.missions.Count];
		challengesData = new ChallengeData[DataManager.SharedInstance.challenges.Count];
		for (int i = 0; i < DataManager.SharedInstance.challenges.Count; i++)
		{
			challengesData[i] = new ChallengeData();
			challengesData[i].Init(DataManager.SharedInstance.challenges[i].challengeId);
		}
	}

	private void Save()
	{
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Create(Application.persistentDataPath + "/PlayerData.gd");
		// Serializes the static instance, so any call writes whatever SharedInstance holds at that
		// moment.
		bf.Serialize(file, PlayerData.sharedInstance);
		file.Close();
	}

	public void Reset()
	{
		// The next access to SharedInstance builds fresh data and writes a new file.
		File.Delete(Application.persistentDataPath + "/PlayerData.gd");
		sharedInstance = null;
	}

	private void ReportAchievement(string id)
	{
		// Turns the internal achievement name into its Android id. An unknown name throws
		// KeyNotFoundException.
		id = AndroidData.SharedInstance.achievementIds[id];
		Social.ReportProgress(id, 100.0, delegate(bool success)
		{
			if (!success)
			{
				Debug.Log("Failed to report " + id + " achievement.");
			}
		});
	}

	public MissionData OnMissionCompleted(Map map)
	{
		// Report achievement.
		int missionIndex = DataManager.SharedInstance.missions.IndexOf(map.mission);
		if (map.mission.mapId == "Map4")
		{
			ReportAchievement("FinishedUpLands");
		}
		else if (map.mission.mapId == "Map11")
		{
			ReportAchievement("FinishedMiddleLands");
		}
		else if (map.mission.mapId == "Map15")
		{
			ReportAchievement("FinishedMarrowLands");
		}
		else if (map.mission.mapId == "Map16")
		{
			ReportAchievement("FinishedCampaign");
		}

		// Save data.
		MissionData missionData = missionsData[missionIndex];
		if (missionData == null)
		{
			missionData = new MissionData();
			missionData.Init();
			missionsData[missionIndex] = missionData;
		}
		int difficulty = (int)GetDifficulty(map);
		DifficultyData difficultyData = missionData.difficultiesData[difficulty];
		if (difficultyData == null)
		{
			difficultyData = new DifficultyData();
			difficultyData.Init();
			missionData.difficultiesData[difficulty] = difficultyData;
		}

		// Update stars.
		int stars = 0;
		for (int i = 0; i < map.mission.starTimes.Count; i++)
		{
			float starTime = map.mission.starTimes[i];
			starTime = GetTimeForCurrentDifficulty(map, starTime);
			if (map.topBar.timeElapsed <= starTime)
			{
				stars = 3 - i;
				break;
			}
		}
		difficultyData.newStars = stars;
		// newStars always holds this run's result, while stars keeps the best. Because stars
		// starts at -1, a first 0-star run is still recorded.
		if (stars > difficultyData.stars)
		{
			difficultyData.stars = stars;
		}
		
		// Update best time.
		float bestTime = difficultyData.bestTime;
		// A best time of -1 comes from DifficultyData.Init and means no time has been recorded
		// yet.
		if (bestTime == -1f || map.topBar.timeElapsed < bestTime)
		{
			difficultyData.bestTime = map.topBar.timeElapsed;
			difficultyData.newBestTime = true;

			// Report score to Google Play.
			string leaderboardId = map.mission.mapId + ((Difficulty)difficulty).ToString();
			leaderboardId = AndroidData.SharedInstance.leaderboardIds[leaderboardId];
			int normalizer = 1000;
			Social.ReportScore((long)(map.topBar.timeElapsed * normalizer), leaderboardId, delegate(bool success)
			{
				if (!success)
				{
					Debug.Log("Failed to report score.");
				}
			});
		}
		else
		{
			difficultyData.newBestTime = false;
		}

		Save();
		return missionData;
	}

	public void OnChallengeCompleted(Map map)
	{
		// Save data.
		bool allChallengesCompleted = true;
		// Marks the matching challenge and keeps track of whether any challenge is still
		// incomplete. Once the match is marked and an incomplete one has already been seen, the
		// result can no longer change, so the loop stops.
		foreach (ChallengeData challengeData in challengesData)
		{
			if (challengeData.id == map.challenge.challengeId)
			{
				challengeData.completed = true;
				if (!allChallengesCompleted)
				{
					break;
				}
			}
			if (!challengeData.completed)
			{
				allChallengesCompleted = false;
			}
		}

		if (allChallengesCompleted)
		{
			// Report achievement.
			ReportAchievement("FinishedChallenges");
		}

		Save();
	}

	public MissionData GetMissionData(MapNodeMission mission)
	{
		return missionsData[DataManager.SharedInstance.missions.IndexOf(mission)];
	}

	public bool CompletedChallenge(string challengeId)
	{
		foreach (ChallengeData challengeData in challengesData)
		{
			if (challengeData.id == challengeId)
			{
				return challengeData.completed;
			}
		}
		return false;
	}

	public bool FinishedCampaign()
	{
		// The campaign counts as finished once the last mission has any data. This requires at
		// least one mission.
		return (missionsData[missionsData.Length - 1] != null);
	}

	public DifficultyData GetCurrentDifficultyData(Map map, MissionData missionData)
	{
		if (missionData == null)
		{
			return null;
		}
		return missionData.difficultiesData[(int)GetDifficulty(map)];
	}

	public DifficultyData GetDifficultyData(MissionData missionData, Difficulty difficulty)
	{
		if (missionData == null)
		{
			return null;
		}
		return missionData.difficultiesData[(int)difficulty];
	}

	/// <summary>
	/// Challenge maps use their own fixed difficulty. Everything else uses the player's chosen
	/// difficulty.
	/// </summary>
	public Difficulty GetDifficulty(Map map = null)
	{
		if (map != null && map.challenge != null)
		{
			return map.challenge.difficulty;
		}
		return currentDifficulty;
	}

	public void OnDifficultyChange(Difficulty difficulty)
	{
		currentDifficulty = difficulty;
		Save();
	}
	
	/// <summary>
	/// For a 100 s limit, Normal gives 60 and RedWedding gives 120. Every other difficulty keeps
	/// 100.
	/// </summary>
	public float GetTimeForCurrentDifficulty(Map map, float time)
	{
		Difficulty difficulty = GetDifficulty(map);
		switch (difficulty)
		{
		case Difficulty.Normal:
			return time * 0.6f;
		case Difficulty.RedWedding:
			return time * 1.2f;
		default:
			return time;
		}
	}

	public void SetEffectsVolume(float volume)
	{
		effectsVolume = volume;
		Save();
	}

	public void SetMusicVolume(float volume)
	{
		musicVolume = volume;
		Save();
	}
}
