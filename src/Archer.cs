/*
 * Runs an archer that fires one volley at nearby map pieces every 15 seconds. Init creates one
 * Arrow per map piece whose rally point lies within 90 units. Update counts time while the archer
 * is Normal: from 11 seconds the range sprite blinks as a warning, and at 15 seconds the shooting
 * animation plays, every arrow is asked to fire, and the timer resets. Arrows call EndShot back
 * when they launch. MapEnded hides the range sprite and, on Victory, plays the defeated animation;
 * otherwise it lets the map end at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class Archer : MapObject {
	public enum ArcherAnimationState {
		Standing = 0,
		Shooting,
		Defeated
	}

	public enum RangeAnimationState {
		Inactive = 0,
		Blinking
	}

	public Faction faction;

	Transform rangeSprite;
	List<Arrow> arrows;
	float timeSinceLastShot;

	public void Init(MapSegment mapSegment, Vector2 position, Faction faction) {
		Init(mapSegment);
		this.faction = faction;

		transform.position = position;
		// Archers placed left of the camera centre are mirrored horizontally.
		if (position.x < Camera.main.transform.position.x) {
			transform.localScale = new Vector3(-1, transform.localScale.y, transform.localScale.z);
		}
			
		rangeSprite = transform.FindChild("RangeSprite");

		arrows = new List<Arrow>();
		foreach (MapPiece mapPiece in mapSegment.mapPieces) {
			float distance = Vector2.Distance(mapPiece.rallyPoint.rallyPointPosition, position);
			if (distance < 90) {
				GameObject arrowObject = (GameObject)Instantiate(Resources.Load("Arrow"), Vector3.zero, Quaternion.identity);
				Arrow arrow = arrowObject.GetComponent<Arrow>();
				arrow.Init(this, faction, mapPiece);
				// Arrows aimed at a piece to the archer's right are mirrored so they fly that way.
				if (mapPiece.rallyPoint.rallyPointPosition.x > position.x) {
					arrow.InvertDirection();
				}
				arrows.Add(arrow);
			}
		}
	}

	public void Shoot() {
		GetComponent<Animator>().SetInteger("State", (int)ArcherAnimationState.Shooting);
	}

	public void EndShot() {
		GetComponent<Animator>().SetInteger("State", (int)ArcherAnimationState.Standing);
	}

	public void OnDefeat() {
		canEndMap = true;
	}

	public override void MapEnded() {
		base.MapEnded();

		rangeSprite.GetComponent<Animator>().SetInteger("State", (int)RangeAnimationState.Inactive);
		Run(new FadeToAnimation(rangeSprite, 0.5f, 0f));

		if (mapSegment.map.state == Map.State.Victory) {
			GetComponent<Animator>().SetInteger("State", (int)ArcherAnimationState.Defeated);
		}
		else {
			canEndMap = true;
		}
	}

	protected override void Update() {
		base.Update();

		if (state != State.Normal) {
			return;
		}

		timeSinceLastShot += Time.deltaTime;

		if (timeSinceLastShot >= 15f) { // Shoot
			rangeSprite.GetComponent<Animator>().SetInteger("State", (int)RangeAnimationState.Inactive);
			Run(new FadeToAnimation(rangeSprite, 0.5f, 0f));

			Shoot();

			bool receivedShot = false;
			// arrow.Shoot() is evaluated before !receivedShot, so every arrow is asked to fire
			// even after one has accepted.
			foreach (Arrow arrow in arrows) {
				if (arrow.Shoot() && !receivedShot) {
					receivedShot = true;
				}
			}
			// If no arrow accepted, no arrow will call EndShot, so the animation goes back to
			// Standing here.
			if (!receivedShot) {
				GetComponent<Animator>().SetInteger("State", (int)ArcherAnimationState.Standing);
			}
			timeSinceLastShot = 0f;
		}
		else if (timeSinceLastShot >= 11f && rangeSprite.GetComponent<Animator>().GetInteger("State") == (int)RangeAnimationState.Inactive) { // In range
			rangeSprite.GetComponent<Animator>().SetInteger("State", (int)RangeAnimationState.Blinking);
		}
	}
}
