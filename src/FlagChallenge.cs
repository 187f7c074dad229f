/*
 * Defines a challenge that ends the map in Defeat when a flag is lost, along with its texts.
 */
using UnityEngine;

public class FlagChallenge : Challenge {
	public override string Type {
		get {
			return "Flag";
		}
	}

	public override string Title {
		get {
			return "Don't lose any flag";
		}
	}

	public override string FailureMessage {
		get {
			return "You lost a flag.";
		}
	}
	 
	public override string SuccessMessage {
		get {
			return "No flags lost!";
		}
	}

	public override Challenge Clone() {
		FlagChallenge flagChallenge = new FlagChallenge();
		flagChallenge.Init(challengeId, mission, difficulty);
		return flagChallenge;
	}

	public void OnFlagLost(MapPiece sourceMapPiece) {
		// Only the first loss while the map is Normal ends it; later calls do nothing.
		if (map.state != Map.State.Normal) {
			return;
		}
		map.state = Map.State.Defeat;
		map.OnMapEnd(sourceMapPiece);
	}
}
