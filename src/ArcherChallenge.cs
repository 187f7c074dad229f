/*
 * Defines a challenge that ends the map in Defeat as soon as an archer's arrow hits an army, along
 * with the texts shown for it.
 */
using UnityEngine;

public class ArcherChallenge : Challenge {
	public override string Type {
		get {
			return "Archer";
		}
	}

	public override string Title {
		get {
			return "Don't get hit by archers";
		}
	}

	public override string FailureMessage {
		get {
			return "An army was hit\nby an archer.";
		}
	}

	public override string SuccessMessage {
		get {
			return "No armies were hit\nby archers!";
		}
	}

	public override Challenge Clone() {
		ArcherChallenge archerChallenge = new ArcherChallenge();
		archerChallenge.Init(challengeId, mission, difficulty);
		return archerChallenge;
	}

	public void OnArcherHit(MapPiece sourceMapPiece) {
		// Only the first hit while the map is Normal ends it; hits arriving after the map has
		// ended are ignored.
		if (map.state != Map.State.Normal) {
			return;
		}
		map.state = Map.State.Defeat;
		map.OnMapEnd(sourceMapPiece);
	}
}
