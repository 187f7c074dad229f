/*
 * Defines a challenge that ends the map in Defeat once total troops lost exceed a limit. Clone,
 * not Init, creates the on-screen "LOST" label, so only cloned instances have warningText, and
 * OnTroopLost uses it. OnTroopLost receives the running total: at or below the limit it only
 * updates the label.
 */
using UnityEngine;

public class TroopChallenge : Challenge {
	UITextInstance warningText;
	int maxTroopsLost;

	public void Init(string challengeId, MapNodeMission mission, Difficulty difficulty, int maxTroopsLost) {
		Init(challengeId, mission, difficulty);
		this.maxTroopsLost = maxTroopsLost;
	}

	public override string Type {
		get {
			return "Troop";
		}
	}

	public override string Title {
		get {
			return "Lose less than " + maxTroopsLost + " troops";
		}
	}

	public override string FailureMessage {
		get {
			return "You lost more\nthan " + maxTroopsLost + " troops.";
		}
	}

	public override string SuccessMessage {
		get {
			return "You lost less\nthan " + maxTroopsLost + " troops.";
		}
	}

	public override Challenge Clone() {
		TroopChallenge troopChallenge = new TroopChallenge();
		troopChallenge.Init(challengeId, mission, difficulty, maxTroopsLost);

		UIText counterText = new UIText("Info15_Subtraction", "Info15_Subtraction.png");
		// The label is left-aligned at x 366, y 0 and uses the subtraction font.
		troopChallenge.warningText = counterText.addTextInstance("LOST: 0", 366, 0);
		troopChallenge.warningText.alignMode = UITextAlignMode.Left;
		return troopChallenge;
	}

	public void OnTroopLost(MapPiece sourceMapPiece, int troopsLost) {
		// With a limit of 10, a total of 10 only updates the label, while 11 ends the map without
		// updating it. The label is still updated after the map has ended.
		if (map.state != Map.State.Normal || troopsLost <= maxTroopsLost) {
			warningText.text = "LOST: " + troopsLost;
			return;
		}

		map.state = Map.State.Defeat;
		map.OnMapEnd(sourceMapPiece);
	}
}
