/*
 * Drives a scripted knight through a cutscene. It walks along startPath, then grows and slides to
 * a talking spot to play voiced lines. It then shrinks back to the last start point and walks
 * along endPath until it reaches the end. The state field marks the current step: Walk only moves
 * the knight while it is MovingIn or MovingOut, and ZoomIn and ZoomOut advance it through
 * animation callbacks. Each Walk call moves at most one 1.8-unit step, so it has to be called
 * repeatedly, with start matching the current leg.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationKnight : Knight {
	public enum State {
		MovingIn = 0,
		ZoomingIn,
		Talking,
		MovingOut,
		Ended
	}

	public AudioClip[] dialogueClips;

	public List<Vector2> startPath;
	public List<Vector2> endPath;
	private int pointIndex;

	private Vector2 talkingPosition;

	public State state;

	public void Init(string factionId, bool flipHorizontal, List<Vector2> startPath, Vector2 talkingPosition, List<Vector2> endPath) {
		// The base Init is given Vector2.zero as the position; the paths and talking spot are only
		// stored here for later steps.
		Init(factionId, Vector2.zero, flipHorizontal);
		this.startPath = startPath;
		this.endPath = endPath;
		this.talkingPosition = talkingPosition;
	}

	public void ZoomIn() {
		Run(new ScaleAnimation(transform, 1, transform.localScale.x*4, 4));
		// Talking is set by the sequence's final block, so it waits for the move to the talking
		// spot to finish, not for the scale.
		Run(new SequenceAnimation(
			new TranslateToAnimation(transform, 1, talkingPosition),
			new BlockAnimation(delegate() { state = State.Talking; }))
		);
	}

	public void ZoomOut() {
		// Resetting pointIndex lets the following Walk calls start at endPath's first segment; the
		// knight is moved back to startPath's last point, not to endPath's first one.
		pointIndex = 0;
		Run(new ScaleAnimation(transform, 1, transform.localScale.x*0.25f, 1));
		Run(new SequenceAnimation(
			new TranslateToAnimation(transform, 1, startPath[startPath.Count-1]),
			new BlockAnimation(delegate() { state = State.MovingOut; }))
		);
	}

	public void Walk(bool start) {
		if (state != State.MovingIn && state != State.MovingOut) {
			return;
		}

		List<Vector2> path = start ? startPath : endPath;
		Vector2 controlPoint = path[pointIndex+1];
		Vector2 diff2d = new Vector2(transform.position.x, transform.position.y) - controlPoint;
		// The 3.5-unit arrival radius is wider than the 1.8-unit step, so a knight heading at the
		// point lands inside it rather than stepping over it.
		if (diff2d.magnitude < 3.5) {
			pointIndex++;
			// At the final point the knight stops and state moves to ZoomingIn after the start leg
			// or Ended after the end leg; either value makes later Walk calls return early.
			if (pointIndex == path.Count-1) {
				Stop(transform.localScale.x < 0, true);
				state = start ? State.ZoomingIn : State.Ended;
			}
		}
		else {
			Vector2 previousPoint = path[pointIndex];
			Vector2 step = controlPoint - previousPoint;
			// The direction comes from the segment itself (previous point to control point), not
			// from the knight's current position, so each step is 1.8 units parallel to the
			// segment.
			step = step.normalized * 1.8f;
			transform.position = new Vector2(transform.position.x, transform.position.y) + step;
			SetFlipHorizontal(transform.position.x < controlPoint.x, false);
		}
	}

	public void Talk(int dialogueIndex) {
		SetAnimationState(Knight.AnimationState.Talking);
		// dialogueIndex must be a valid index into dialogueClips, or the array access throws.
		audioSource.PlayOneShot(dialogueClips[dialogueIndex], PlayerData.SharedInstance.effectsVolume);
	}

	public void StopTalking() {
		if (GetAnimationState() == Knight.AnimationState.Talking) {
			SetAnimationState(Knight.AnimationState.Standing);
		}
		// Audio is stopped even if the knight was not in the Talking animation.
		audioSource.Stop();
	}
}
