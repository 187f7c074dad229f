/*
 * Defines a challenge tied to one faction, looked up by id in DataManager's faction table at Init.
 * Type appends the faction id, and the title uses the lower-cased faction name. The success
 * message picks a motto by faction id, and Clone rebuilds the challenge from the stored faction's
 * id.
 */
using UnityEngine;

public class FactionChallenge : Challenge {
	public Faction faction;

	public void Init(string challengeId, MapNodeMission mission, Difficulty difficulty, string factionId) {
		Init(challengeId, mission, difficulty);

		faction = DataManager.SharedInstance.factions[factionId];
	}

	public override string Type {
		get {
			return "Faction" + faction.factionId;
		}
	}

	public override string Title {
		get {
			return "Win as the " + faction.factionName.ToLower() + "s";
		}
	}

	public override string FailureMessage {
		get {
			return "You lose.";
		}
	}

	public override string SuccessMessage {
		get {
			// Any faction id other than the two named here gets the third motto.
			if (faction.factionId == "Talbot") {
				return "\"You look fat in those\npants\" - Lambaster motto";
			}
			else if (faction.factionId == "Braggatheon") {
				return "\"Bald is beautiful\"\n- Batarangheon motto";
			}
			else {
				return "\"Fava beans and a nice\nchianti\" - Boiler motto";
			}
		}
	}

	public override Challenge Clone() {
		FactionChallenge factionChallenge = new FactionChallenge();
		factionChallenge.Init(challengeId, mission, difficulty, faction.factionId);
		return factionChallenge;
	}
}
