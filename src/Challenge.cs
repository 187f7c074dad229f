/*
 * Base class for optional mission rules. Init stores the id, mission and difficulty, while the
 * virtual texts and Clone return null unless a subclass overrides them. Subclasses clone by
 * building a new instance and calling Init with the stored values. map is not set by Init and has
 * to be assigned before a subclass reads map.state.
 */
using UnityEngine;

public class Challenge {
	public Map map;
	public string challengeId;
	public MapNodeMission mission;
	public Difficulty difficulty;

	public void Init(string challengeId, MapNodeMission mission, Difficulty difficulty) {
		this.challengeId = challengeId;
		this.mission = mission;
		this.difficulty = difficulty;
	}

	public string Id {
		get {
			return challengeId;
		}
	}

	virtual public string Type {
		get {
			return null;
		}
	}

	virtual public string Title {
		get {
			return null;
		}
	}

	virtual public string FailureMessage {
		get {
			return null;
		}
	}

	virtual public string SuccessMessage {
		get {
			return null;
		}
	}

	virtual public Challenge Clone() {
		return null;
	}
}
