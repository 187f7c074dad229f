/*
 * Defines a challenge whose goal is losing the map within a time limit given in minutes and
 * seconds. Init folds these into maxTime in seconds. Update is a plain method, not a Unity
 * callback, because Challenge is not a MonoBehaviour. Once the top bar's elapsed time reaches the
 * limit while the map is Normal, Update sets Defeat and ends the map with no source piece.
 */
using UnityEngine;

public class DefeatChallenge : Challenge {
	int maxMinutes;
	int maxSeconds;

	int maxTime;

	public void Init(string challengeId, MapNodeMission mission, Difficulty difficulty, int maxMinutes, int maxSeconds) {
		Init(challengeId, mission, difficulty);
		this.maxMinutes = maxMinutes;
		this.maxSeconds = maxSeconds;

		// For example, 1 minute 30 seconds gives maxTime 90.
		maxTime = maxMinutes * 60 + maxSeconds;
	}

	public override string Type {
		get {
			return "Defeat";
		}
	}

	public override string Title {
		get {
			if (maxMinutes > 0) {
				// For example, "Lose in less than 1m30s"; with 0 minutes only the seconds are
				// shown.
				return "Lose in less than " + maxMinutes + "m" + maxSeconds + "s";
			}
			else {
				return "Lose in less than " + maxSeconds + "s";
			}
		}
	}

	public override string FailureMessage {
		get {
			return "You didn't lose\nin time.";
		}
	}

	public override string SuccessMessage {
		get {
			if (maxMinutes > 0) {
				return "You lost in\nless than " + maxMinutes + "m" + maxSeconds + "s";
			}
			else {
				return "You lost in\nless than " + maxSeconds + "s";
			}
		}
	}

	public override Challenge Clone() {
		DefeatChallenge defeatChallenge = new DefeatChallenge();
		defeatChallenge.Init(challengeId, mission, difficulty, maxMinutes, maxSeconds);
		return defeatChallenge;
	}

	public void Update() {
		// The map ends when elapsed time reaches the limit, not only when it exceeds it: with a
		// limit of 90, an elapsed 90 ends the map.
		if (map.state != Map.State.Normal || map.topBar.timeElapsed < maxTime) {
			return;
		}

		map.state = Map.State.Defeat;
		map.OnMapEnd(null);
	}
}
