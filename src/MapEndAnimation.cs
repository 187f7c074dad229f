/*
 * Plays a cutscene after a won map. The knights walk in along their start paths and zoom in while
 * the screen darkens. They speak a scripted list of dialogue lines one at a time, then zoom out
 * and walk off, and only then is canEndMap set. Update drives a state machine that advances when
 * the knights' own states change or when a line's label animations finish. Init must run before
 * MapEnded, which starts the sequence; on a defeat the cutscene is skipped and the map may end at
 * once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MapEndAnimation : MapObject
{
	/// <summary>
	/// KnightsWaiting is the default value, so Update's state machine does nothing until MapEnded
	/// switches to KnightsMovingIn.
	/// </summary>
	private enum AnimationState
	{
		KnightsWaiting,
		KnightsMovingIn,
		KnightsZoomingIn,
		KnightsTalking,
		KnightsZoomingOut,
		KnightsMovingOut,
		Ended
	};

	public Font font;
	private List<AnimationKnight> knights;
	private List<MapEndAnimationDialogueLine> dialogueLines;
	private UITextInstance dialogueLabel;
	/// <summary>
	/// Index of the next line to show; it equals dialogueLines.Count once every line has been
	/// shown.
	/// </summary>
	private int dialogueLineIndex;
	private AnimationKnight dialogueLineKnight;
	/// <summary>
	/// Sound-effect numbers are consumed front to back, one per shown line.
	/// </summary>
	private List<int> dialogueSoundEffectIndexes;
	private AnimationState animationState;
	
	public void Init(MapSegment mapSegment, List<AnimationKnight> knights, List<MapEndAnimationDialogueLine> dialogueLines)
	{
		Init (mapSegment);
		this.knights = knights;
		this.dialogueLines = dialogueLines;

		foreach (AnimationKnight knight in knights)
		{
			// Each knight starts at the first point of its start path, so startPath needs at least
			// one point; parenting makes the knight move with this object.
			knight.transform.position = knight.startPath[0];
			knight.transform.parent = this.transform;
		}

		// Builds a random order of the nine numbers 0 to 8 by repeatedly picking and removing a
		// random remaining one. The same nine are then appended again in the same order, giving 18
		// entries, e.g. 4,0,7,... followed by 4,0,7,...
		this.dialogueSoundEffectIndexes = new List<int>();
		List<int> indexes = new List<int>();
		for (int i = 0; i < 9; i++)
		{
			indexes.Add (i);
		}
		while (indexes.Count > 0)
		{
			int randomIndex = UnityEngine.Random.Range(0, indexes.Count);
			this.dialogueSoundEffectIndexes.Add(indexes[randomIndex]);
			indexes.RemoveAt(randomIndex);
		}
		for (int i = 0; i < 9; i++)
		{
			this.dialogueSoundEffectIndexes.Add(this.dialogueSoundEffectIndexes[i]);
		}
	}

	public override void MapEnded ()
	{
		base.MapEnded ();

		//No end animation when the map was lost
		if (this.mapSegment.map.state == Map.State.Defeat)
		{
			// A lost map skips the cutscene entirely and the knights stay at their start
			// positions.
			this.canEndMap = true;
			return;
		}

		this.animationState = AnimationState.KnightsMovingIn;
		foreach (AnimationKnight knight in this.knights)
		{
			knight.StartWalking();
			knight.state = AnimationKnight.State.MovingIn;
		}
	}

	private void ShowDialogueLine()
	{
		if (this.dialogueLabel != null)
		{
			this.dialogueLabel.destroy();
		}

		// After the last line, the overall color layer fades back to zero alpha over one second
		// and the knights zoom out; Update then waits for the first knight to report MovingOut.
		if (this.dialogueLineIndex == this.dialogueLines.Count)
		{
			this.Run(new FadeToAnimation(GameObject.Find("OverallColorLayer").transform, 1.0f, 0.0f));
			foreach (AnimationKnight knight in knights)
			{
				knight.ZoomOut();
			}
			this.animationState = AnimationState.KnightsZoomingOut;
			return;
		}

		MapEndAnimationDialogueLine line = this.dialogueLines[this.dialogueLineIndex];
		// The first knight whose faction matches the line speaks; if none matches, the knight from
		// the previous line speaks again.
		foreach (AnimationKnight knight in knights)
		{
			if (knight.factionId == line.factionId)
			{
				this.dialogueLineKnight = knight;
				break;
			}
		}

		int soundEffectIndex = this.dialogueSoundEffectIndexes[0];
		this.dialogueSoundEffectIndexes.RemoveAt (0);
		this.dialogueLineKnight.Talk (soundEffectIndex);

		UIText uiTextDialogue = new UIText(GameObject.Find("MenuUI").transform.FindChild("UIToolkit").GetComponent<UIToolkit>(), "Main18", "Main18.png");
		// The label is placed 155 left of the knight, raised 60 plus 12 per text line, with y
		// negated. For a knight at (300, -200) and a two-line text, the label goes at x 145, y 200
		// - 60 - 24 = 116.
		this.dialogueLabel = uiTextDialogue.addTextInstance(line.line, dialogueLineKnight.transform.position.x - 155, - dialogueLineKnight.transform.position.y - 60 - 12*line.line.Split('\n').Length);
			
		// Fades in for 0.2 s, holds for the line's duration, fades out for 0.2 s, then stops the
		// knight talking. When this sequence finishes, Update finds no animations on the label and
		// shows the next line.
		this.Run (new SequenceAnimation (this.dialogueLabel, new GenericAnimation[] {
			new UIFadeToAnimation (this.dialogueLabel, 0.2f, 1.0f),
			new DelayAnimation (line.duration),
			new UIFadeToAnimation (this.dialogueLabel, 0.2f, 0.0f),
			new BlockAnimation (delegate() {
				this.dialogueLineKnight.StopTalking();
			})
		}));

		this.dialogueLineIndex++;
	}

	private void TouchEnded(Vector2 touchPoint)
	{
		if (this.dialogueLabel != null)
		{
			// Cancels the running sequence on the label and replaces it with a 0.1 s fade-out, so
			// a tap cuts the current line short and the next one follows once the fade completes.
			this.StopAnimations (this.dialogueLabel);
			this.Run (new SequenceAnimation (this.dialogueLabel, new GenericAnimation[] {
				new UIFadeToAnimation (this.dialogueLabel, 0.1f, 0.0f),
				new BlockAnimation (delegate() {
					this.dialogueLineKnight.StopTalking();
				})
			}));
		}
	}
	
	protected override void Update()
	{
		base.Update ();

		//Check if a touch has ended
		if (this.animationState == AnimationState.KnightsTalking)
		{
			// Only the first touch is examined, and only in the talking state.
			if (Input.touches.Length > 0)
			{
				Touch touch = Input.GetTouch(0);
				if (touch.phase == TouchPhase.Ended)
				{
					this.TouchEnded(Globals.ConvertInputToScreen(touch.position));
				}
			}
		}

		switch (this.animationState)
		{
		case AnimationState.KnightsMovingIn:
		{
			bool done = true;
			foreach (AnimationKnight knight in this.knights)
			{
				knight.Walk(true);
				// Every knight keeps being advanced with Walk(true); the step is complete only
				// when all of them report ZoomingIn.
				if (done && knight.state != AnimationKnight.State.ZoomingIn)
				{
					done = false;
				}
			}

			if (done)
			{
				Transform overallColorLayer = GameObject.Find("OverallColorLayer").transform;
				// The color layer is first set to dark red with zero alpha, then faded toward 0.78
				// alpha over one second while each knight's shadow fades out.
				overallColorLayer.GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.0f, 0.0f, 0.0f);
				this.Run(new FadeToAnimation(overallColorLayer, 1.0f, 0.78f));
				foreach (AnimationKnight knight in this.knights)
				{
					this.Run(new FadeToAnimation(knight.transform.FindChild("Shadow"), 0.5f, 0.0f));
					knight.ZoomIn();
				}
				this.animationState = AnimationState.KnightsZoomingIn;
			}
			break;
		}
		case AnimationState.KnightsZoomingIn:
		{
			AnimationKnight knight = this.knights[0];
			// Only the first knight's state is checked, so dialogue and music start as soon as
			// that knight is Talking.
			if (knight.state == AnimationKnight.State.Talking)
			{
				//Music
				MusicManager.SharedInstance.Play();

				this.ShowDialogueLine();
				this.animationState = AnimationState.KnightsTalking;
			}
			break;
		}
		case AnimationState.KnightsTalking:
		{
			// A label with no running animations means the current line's sequence, or the
			// shortened one from a tap, has finished.
			if (this.dialogueLabel != null && this.GetAnimationCount(this.dialogueLabel) == 0)
			{
				this.ShowDialogueLine();
			}
			break;
		}
		case AnimationState.KnightsZoomingOut:
		{
			AnimationKnight knight = this.knights[0];
			// When the first knight reaches MovingOut, shadows fade back in over half a second and
			// every knight starts walking again.
			if (knight.state == AnimationKnight.State.MovingOut)
			{
				foreach (AnimationKnight aKnight in this.knights)
				{
					this.Run(new FadeToAnimation(aKnight.transform.FindChild("Shadow"), 0.5f, 1.0f));
					aKnight.StartWalking();
				}
				this.animationState = AnimationState.KnightsMovingOut;
			}
			break;
		}
		case AnimationState.KnightsMovingOut:
		{
			bool done = true;
			foreach (AnimationKnight knight in this.knights)
			{
				knight.Walk(false);
				// The map may end only after every knight reports Ended.
				if (done && knight.state != AnimationKnight.State.Ended)
				{
					done = false;
				}
			}
			
			if (done)
			{
				this.animationState = AnimationState.Ended;
				this.canEndMap = true;
			}
			break;
		}
		}
	}
}
