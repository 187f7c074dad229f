/*
 * Plays a scripted ending cutscene as a timed state machine: Update adds the frame time to
 * timeElapsed and, once the current state's wait has passed, runs that state's actions and calls
 * AdvanceState, which bumps state and resets the timer. Start must run first, since it finds the
 * six knights, builds the hidden title texts and fetches the AudioSource that WalkKnightTo and
 * later states use. ShowDialogueLabel, HideDialogueLabels and WalkKnightTo bundle the repeated
 * label, talking and walking animations, all queued through Run. A released touch makes the
 * current wait expire, and states snap knights and camera to the end points of earlier moves so a
 * skipped beat still leaves the scene in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cutscene4Controller : InputController
{
	/// <summary>
	/// Footstep sound played once by each WalkKnightTo call; the states that end a walk call
	/// audioSource.Stop to cut it off.
	/// </summary>
	public AudioClip stepsAudioClip;
	/// <summary>
	/// Played once at the start of the shove in state 6.
	/// </summary>
	public AudioClip shoveAudioClip;
	
	/// <summary>
	/// Title and ending texts; all four start fully transparent and appear only by fading their
	/// alpha: text1 in Start, text2 and text3 in state 27, text4 in state 28.
	/// </summary>
	private UITextInstance text1;
	private UITextInstance text2;
	private UITextInstance text3;
	private UITextInstance text4;
	
	private AnimationKnight nettardKnight;
	private AnimationKnight gooseKnight;
	private AnimationKnight chlamydeiKnight;
	private AnimationKnight stiffisKnight;
	private AnimationKnight graveKnight;
	private AnimationKnight warryaKnight;
	
	private UIText dialogueFont;
	/// <summary>
	/// Every dialogue label shown so far; entries are never removed, so HideDialogueLabels fades
	/// out all earlier labels again, not just the visible one.
	/// </summary>
	private List<UITextInstance> dialogueLabels;
	
	private AudioSource audioSource;

	/// <summary>
	/// Index of the current beat, 0 to 30; only AdvanceState changes it, and 30 is the last case in
	/// Update.
	/// </summary>
	private int state = 0;
	/// <summary>
	/// Seconds since the current state began; reset by AdvanceState and pushed to 10000 by
	/// TouchEnded.
	/// </summary>
	private float timeElapsed = 0.0f;

	private void Start ()
	{
		Init ();
		// Each knight is looked up by its scene object name, so a renamed or missing object leaves
		// Find returning null and this line throws. A negative x scale mirrors a sprite; every
		// knight except nettardKnight gets -4 here.
		graveKnight = GameObject.Find ("GraveKnight").GetComponent <AnimationKnight> ();
		graveKnight.Init ("Grave", graveKnight.transform.position, true);
		graveKnight.transform.localScale = new Vector3 (-4.0f, 4.0f, 4.0f);
		
		stiffisKnight = GameObject.Find ("StiffisBatarangheonKnight").GetComponent <AnimationKnight> ();
		stiffisKnight.Init ("StiffisBatarangheon", stiffisKnight.transform.position, true);
		stiffisKnight.transform.localScale = new Vector3 (-4.0f, 4.0f, 4.0f);
		
		chlamydeiKnight = GameObject.Find ("ChlamydeiLambasterKnight").GetComponent <AnimationKnight> ();
		chlamydeiKnight.Init ("ChlamydeiLambaster", chlamydeiKnight.transform.position, true);
		chlamydeiKnight.transform.localScale = new Vector3 (-4.0f, 4.0f, 4.0f);
		
		gooseKnight = GameObject.Find ("GooseBoilerKnight").GetComponent <AnimationKnight> ();
		gooseKnight.Init ("GooseBoiler", gooseKnight.transform.position, true);
		gooseKnight.transform.localScale = new Vector3 (-4.0f, 4.0f, 4.0f);
		
		nettardKnight = GameObject.Find ("NettardStorkerKnight").GetComponent <AnimationKnight> ();
		// The only knight initialised with false and given a positive x scale, so it is drawn
		// mirrored relative to the other five.
		nettardKnight.Init ("NettardStorker", nettardKnight.transform.position, false);
		nettardKnight.transform.localScale = new Vector3 (4.0f, 4.0f, 4.0f);
		
		warryaKnight = GameObject.Find ("WarryaStorkerKnight").GetComponent <AnimationKnight> ();
		warryaKnight.Init ("WarryaStorker", warryaKnight.transform.position, true);
		warryaKnight.transform.localScale = new Vector3 (-4.0f, 4.0f, 4.0f);
		
		
		// font is shared by text1, text3 and text4; text2 uses the larger bigFont.
		UIText font = new UIText ("CutsceneText", "CutsceneText.png");
		text1 = font.addTextInstance ("At the Dead Hand's Keep\nin King's Touchdown...", 124, 150);
		// Alpha 0 hides the text until a UIFadeToAnimation raises it.
		text1.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		text1.autoRefreshPositionOnScaling = false;
		text1.alignMode = UITextAlignMode.Center;
		
		UIText bigFont = new UIText ("CutsceneBig", "CutsceneBig.png");
		text2 = bigFont.addTextInstance ("THE END", 104, 120);
		text2.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		text2.autoRefreshPositionOnScaling = false;
		text2.alignMode = UITextAlignMode.Center;
		
		text3 = font.addTextInstance ("2014 Lantern Hollow Studio", 174, 190);
		text3.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		text3.autoRefreshPositionOnScaling = false;
		text3.alignMode = UITextAlignMode.Center;
		
		text4 = font.addTextInstance ("Want more? Try the challenges\nor finish the campaign\nin a higher difficulty!", 79, 130);
		text4.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		text4.autoRefreshPositionOnScaling = false;
		text4.alignMode = UITextAlignMode.Center;
		
		// Starts empty; ShowDialogueLabel appends to it and HideDialogueLabels walks it.
		dialogueLabels = new List<UITextInstance> ();
		
		// Fades the opening caption in over 0.5 s; state 0 fades it out again after 5 s.
		Run (new UIFadeToAnimation (text1, 0.5f, 1.0f));
		
		audioSource = GetComponent <AudioSource> ();
		// Effects follow the player's effects volume, read once here.
		audioSource.volume = PlayerData.SharedInstance.effectsVolume;
	}
	
	/// <summary>
	/// Touch-down and drag are ignored; only a release skips ahead.
	/// </summary>
	protected override void TouchBegan (Vector2 touchPoint)
	{
		
	}

	protected override void TouchMoved (Vector2 touchPoint)
	{
		
	}

	protected override void TouchEnded (Vector2 touchPoint)
	{
		// Larger than any wait in Update (the longest is 10 s), so the next frame runs the current
		// state's actions at once and moves on to the next state.
		timeElapsed = 10000.0f;
	}
	
	/// <summary>
	/// Shows text centred near knight and, when talk is true, passes dialogueIndex to knight.Talk
	/// and calls StopTalking after duration seconds. The label's y is the knight's world y negated,
	/// minus 55, minus 14 per text line, minus offset.y; a knight at y -160 with three lines and
	/// offset.y 0 gives 160 - 55 - 42 = 63. offset.x shifts the label sideways from the knight's x.
	/// </summary>
	private void ShowDialogueLabel (AnimationKnight knight, bool talk, string text, float duration, int dialogueIndex, Vector2 offset)
	{
		// A new UIText with the Main18 font is built on every call.
		UIText font = new UIText ("Main18", "Main18.png");
		UITextInstance label = font.addTextInstance (text, knight.transform.position.x + offset.x, -knight.transform.position.y - 55.0f - 14.0f * text.Split (new char [] {'\n'}).Length - offset.y);
		label.autoRefreshPositionOnScaling = false;
		label.alignMode = UITextAlignMode.Center;
		
		dialogueLabels.Add (label);
		
		// Fades the new label in over 0.5 s; it stays until the next HideDialogueLabels.
		Run (new UIFadeToAnimation (label, 0.5f, 1.0f));
		
		if (talk)
		{
			// Stopping first keeps an earlier talk sequence on this knight from running its
			// StopTalking in the middle of the new line.
			StopAnimations (knight.transform);
			Run (new SequenceAnimation (knight.transform, new GenericAnimation [] {new BlockAnimation (delegate () {
				knight.Talk (dialogueIndex);
			}), new DelayAnimation (duration), new BlockAnimation (delegate () {
				knight.StopTalking ();
			})}));
		}
	}
	
	/// <summary>
	/// Stops each label's running fade, so a fade-in still in progress cannot override this one,
	/// then fades it to alpha 0 over 0.2 s.
	/// </summary>
	private void HideDialogueLabels ()
	{
		foreach (UITextInstance label in dialogueLabels)
		{
			StopAnimations (label);
			Run (new UIFadeToAnimation (label, 0.2f, 0.0f));
		}
	}
	
	/// <summary>
	/// Sets the walking animation, moves knight to position over duration seconds, then calls Stop
	/// on arrival. The step sound starts once per call and is not tied to the move, so later states
	/// stop the AudioSource themselves.
	/// </summary>
	private void WalkKnightTo (Vector2 position, float duration, Knight knight)
	{
		knight.SetAnimationState (Knight.AnimationState.Walking);
		Run (new SequenceAnimation (knight.transform, new GenericAnimation [] {new TranslateToAnimation (knight.transform, duration, position), new BlockAnimation (delegate () {
			knight.Stop (false, false);
		})}));
		audioSource.PlayOneShot (stepsAudioClip);
	}
	
	/// <summary>
	/// Resetting timeElapsed here starts the next state's wait from zero.
	/// </summary>
	private void AdvanceState ()
	{
		state++;
		timeElapsed = 0.0f;
	}

	protected override void Update ()
	{
		base.Update ();
		timeElapsed += Time.deltaTime;
		
		switch (state)
		{
		// After 5 s the caption fades out and five knights walk to their places at y -160
		// (graveKnight at -169); warryaKnight does not move.
		case 0:
			if (timeElapsed > 5.0f)
			{
				Run (new UIFadeToAnimation (text1, 0.5f, 0.0f));
				WalkKnightTo (new Vector2 (474, -160), 3.0f, nettardKnight);
				WalkKnightTo (new Vector2 (284, -160), 4.0f, gooseKnight);
				WalkKnightTo (new Vector2 (224, -160), 4.0f, chlamydeiKnight);
				WalkKnightTo (new Vector2 (164, -160), 4.0f, stiffisKnight);
				WalkKnightTo (new Vector2 (104, -169), 4.0f, graveKnight);
				
				AdvanceState ();
			}
			break;
		case 1:
			// Waits the slowest walk (4 s) plus one second, then stops all animations and snaps
			// every knight to its walk target, so the scene matches whether or not a tap skipped
			// the walks.
			if (timeElapsed > 5.0f)
			{
				audioSource.Stop ();
				StopAllAnimations ();
				
				// StopAllAnimations can cut text1's fade-out short, so its alpha is set to 0
				// directly.
				text1.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
				
				nettardKnight.Stop (false, false);
				nettardKnight.transform.position = new Vector2 (474, -160);
				
				gooseKnight.Stop (false, false);
				gooseKnight.transform.position = new Vector2 (284, -160);
				
				chlamydeiKnight.Stop (false, false);
				chlamydeiKnight.transform.position = new Vector2 (224, -160);
				
				stiffisKnight.Stop (false, false);
				stiffisKnight.transform.position = new Vector2 (164, -160);
				
				graveKnight.Stop (false, false);
				graveKnight.transform.position = new Vector2 (104, -169);
				
				ShowDialogueLabel (nettardKnight, true, "Goose Boiler.\nChlamydei Lambaster.\nStiffis Batarangheon.", 5.0f, 6, new Vector2 (-215, 0));
				
				AdvanceState ();
			}
			break;
		case 2:
			// States 2 to 5 each wait exactly the previous line's duration (5, 5, 6, 5 s), hide it
			// and show the next line, passing talk indexes 1 to 4.
			if (timeElapsed > 5.0f)
			{
				// StopTalking is called here too, in case a tap ended the wait before the talk
				// sequence did.
				nettardKnight.StopTalking ();
				HideDialogueLabels ();
				
				ShowDialogueLabel (nettardKnight, true, "I, Nettard Storker,\nKing of the Vandals,\nthe Rhinants\nand the Neanderthals,", 5.0f, 1, new Vector2 (-220, 0));
				
				AdvanceState ();
			}
			break;
		case 3:
			if (timeElapsed > 5.0f)
			{
				nettardKnight.StopTalking ();
				HideDialogueLabels ();
				
				ShowDialogueLabel (nettardKnight, true, "Lord of All The Kingdoms\nand Defender of the Earth,\nWarden of the Up Lands\nand King In The Snow,", 6.0f, 2, new Vector2 (-260, 0));
				
				AdvanceState ();
			}
			break;
		case 4:
			if (timeElapsed > 6.0f)
			{
				nettardKnight.StopTalking ();
				HideDialogueLabels ();
				
				ShowDialogueLabel (nettardKnight, true, "Hereby sentence\nyou to death\nfor oathbreaking,\ntreason and baldness.", 5.0f, 3, new Vector2 (-215, 0));
				
				AdvanceState ();
			}
			break;
		case 5:
			if (timeElapsed > 5.0f)
			{
				nettardKnight.StopTalking ();
				HideDialogueLabels ();
				
				ShowDialogueLabel (nettardKnight, true, "Who wants to be\nworghulied first?", 3.0f, 4, new Vector2 (-175, 0));
				
				AdvanceState ();
			}
			break;
		case 6:
			if (timeElapsed > 3.0f)
			{
				// Cuts any step sound still playing before the shove.
				audioSource.Stop ();
				nettardKnight.StopTalking ();
				// nettardKnight steps 50 left, from 474 to 424, while the shove plays.
				WalkKnightTo (new Vector2 (424, -160), 1.0f, nettardKnight);
				HideDialogueLabels ();
				
				audioSource.PlayOneShot (shoveAudioClip);
				// talk is false, so only the label appears and chlamydeiKnight gets no talk
				// animation.
				ShowDialogueLabel (chlamydeiKnight, false, "* SHOVE *", 2.0f,0 ,new Vector2 (0, 0));
				// chlamydeiKnight moves 20 right in 0.2 s; the block then starts gooseKnight
				// moving 50 right over 0.25 s while chlamydeiKnight moves 20 back. gooseKnight
				// ends at 284 + 50 = 334, the point state 7 snaps it to.
				Run (new SequenceAnimation (chlamydeiKnight.transform, new GenericAnimation [] {new TranslateByAnimation (chlamydeiKnight.transform, 0.2f, new Vector2 (20, 0)), new BlockAnimation (delegate () {
					Run (new TranslateByAnimation (gooseKnight.transform, 0.25f, new Vector2 (50, 0)));
				}), new TranslateByAnimation (chlamydeiKnight.transform, 0.2f, new Vector2 (-20, 0))}));
				
				AdvanceState ();
			}
			break;
		case 7:
			if (timeElapsed > 1.0f)
			{
				// Snaps the three knights to where the step and shove end, then nettardKnight
				// attacks and its callback plays gooseKnight's death.
				HideDialogueLabels ();
				StopAnimations (nettardKnight.transform);
				nettardKnight.transform.position = new Vector2 (424, -160);
				StopAnimations (chlamydeiKnight.transform);
				chlamydeiKnight.transform.position = new Vector2 (224, -160);
				StopAnimations (gooseKnight.transform);
				gooseKnight.transform.position = new Vector2 (334, -160);
				
				nettardKnight.Attack (false, delegate () {
					gooseKnight.Die (false, delegate () {});
				});
				
				AdvanceState ();
			}
			break;
		case 8:
			if (timeElapsed > 3.0f)
			{
				// Forces the final standing and dead poses in case the attack or death had not
				// finished.
				StopAnimations (nettardKnight.transform);
				nettardKnight.SetAnimationState (Knight.AnimationState.Standing);
				StopAnimations (gooseKnight.transform);
				gooseKnight.SetAnimationState (Knight.AnimationState.Dead);
				
				ShowDialogueLabel (chlamydeiKnight, true, "You wouldn't kill\nan unarmed woman,\nwould you?", 4.0f, 1, new Vector2 (-105, 0));
				
				AdvanceState ();
			}
			break;
		case 9:
			if (timeElapsed > 4.5f)
			{
				chlamydeiKnight.StopTalking ();
				
				StopAnimations (chlamydeiKnight.transform);
				HideDialogueLabels ();
				
				ShowDialogueLabel (nettardKnight, true, "No. I wouldn't.", 2.0f, 2, new Vector2 (-100, 0));
				
				AdvanceState ();
			}
			break;
		case 10:
			if (timeElapsed > 2.5f)
			{
				nettardKnight.StopTalking ();
				HideDialogueLabels ();
				// Changes the x scale from -4 to 4, mirroring the sprite for the leftward walk to
				// x -85.
				chlamydeiKnight.transform.localScale = new Vector3 (4.0f, 4.0f, 4.0f);
				WalkKnightTo (new Vector2 (-85.0f, -160.0f), 3.0f, chlamydeiKnight);
				
				// Pans the camera 270 left over 4 s; state 11 snaps it to x 14, which is 284 -
				// 270.
				Run (new TranslateByAnimation (Camera.main.transform, 4.0f, new Vector2 (-270, 0)));
				
				AdvanceState ();
			}
			break;
		case 11:
			if (timeElapsed > 4.5f)
			{
				audioSource.Stop ();
				StopAnimations (chlamydeiKnight.transform);
				chlamydeiKnight.SetAnimationState (Knight.AnimationState.Standing);
				chlamydeiKnight.transform.position = new Vector2 (-85, -160);
				StopAnimations (Camera.main.transform);
				Camera.main.transform.position = new Vector3 (14f, -160f, -10f);
				ShowDialogueLabel (warryaKnight, true, "But I would.", 2.0f, 3, new Vector2 (225, 0));
				
				AdvanceState ();
			}
			break;
		case 12:
			if (timeElapsed > 2.0f)
			{
				warryaKnight.StopTalking ();
				HideDialogueLabels ();
				StopAnimations (warryaKnight.transform);
				
				warryaKnight.SetAnimationState (Knight.AnimationState.Standing);
				// The callback passed to Attack is what starts chlamydeiKnight's death.
				warryaKnight.Attack (false, delegate () {
					chlamydeiKnight.Die (false, delegate () {});
				});
				
				AdvanceState ();
			}
			break;
		case 13:
			if (timeElapsed > 3.0f)
			{
				// Pans back 270 right over 2 s; state 14 waits 2.5 s and then snaps the camera to
				// x 284.
				Run (new TranslateByAnimation (Camera.main.transform, 2.0f, new Vector2 (270, 0)));
				
				AdvanceState ();
			}
			break;
		case 14:
			if (timeElapsed > 2.5f)
			{
				StopAnimations (Camera.main.transform);
				Camera.main.transform.position = new Vector3 (284f, -160f, -10f); //z = -10, y = -160
				ShowDialogueLabel (nettardKnight, true, "Lord Batarangheon.", 2.0f, 6, new Vector2 (-135, 0));
				
				AdvanceState ();
			}
			break;
		case 15:
			if (timeElapsed > 2.5f)
			{
				nettardKnight.StopTalking ();
				HideDialogueLabels ();
				// stiffisKnight steps from 164 to 234 in 1 s; state 16 stops the step sound 2.5 s
				// later.
				WalkKnightTo (new Vector2 (234, -160), 1.0f, stiffisKnight);
				
				AdvanceState ();
			}
			break;
		case 16:
			if (timeElapsed > 2.5f)
			{
				audioSource.Stop ();
				ShowDialogueLabel (nettardKnight, true, "Have you been busy\ncombing your hair?", 4.0f, 2, new Vector2 (-140, 0));
				AdvanceState ();
			}
			break;
		case 17:
			if (timeElapsed > 4.0f)
			{
				nettardKnight.StopTalking ();
				HideDialogueLabels ();
				StopAnimations (nettardKnight.transform);
				// stiffisKnight's replies in states 17, 19 and 21 pass talk false, so the
				// dialogueIndex given there is never used.
				ShowDialogueLabel (stiffisKnight, false, "Grrr.", 2.0f, 3, new Vector2 (-25, 0));
				AdvanceState ();
			}
			break;
		case 18:
			if (timeElapsed > 2.0f)
			{
				HideDialogueLabels ();
				ShowDialogueLabel (nettardKnight, true, "Doing\nshampoo commercials?", 3.0f, 4, new Vector2 (-160, 0));
				AdvanceState ();
			}
			break;
		case 19:
			if (timeElapsed > 3.0f)
			{
				nettardKnight.StopTalking ();
				HideDialogueLabels ();
				ShowDialogueLabel (stiffisKnight, false, "GRRRR.",2.0f, 4, new Vector2 (-30, 0));
				AdvanceState ();
			}
			break;
		case 20:
			if (timeElapsed > 2.0f)
			{
				HideDialogueLabels ();
				ShowDialogueLabel (nettardKnight, true, "Starting a\nHAIR metal band?", 4.0f, 5, new Vector2 (-120, 0));
				AdvanceState ();
			}
			break;
		case 21:
			if (timeElapsed > 4.0f)
			{
				nettardKnight.StopTalking ();
				HideDialogueLabels ();
				ShowDialogueLabel (stiffisKnight, false, "GRRRRRRR...", 2.0f, 4, new Vector2 (-60, 0));
				AdvanceState ();
			}
			break;
		case 22:
			if (timeElapsed > 2.0f)
			{
				HideDialogueLabels ();
				// stiffisKnight moves from 234 to 504 and nettardKnight from 424 to 604 while the
				// camera pans 270 right to x 554, the same values state 23 snaps to.
				WalkKnightTo (new Vector2 (504, -160), 1.0f, stiffisKnight);
				WalkKnightTo (new Vector2 (604, -160), 1.0f, nettardKnight);
				Run (new TranslateByAnimation (Camera.main.transform, 1.0f, new Vector2 (270, 0)));
				AdvanceState ();
			}
			break;
		case 23:
			if (timeElapsed > 1.0f)
			{
				audioSource.Stop ();
				StopAnimations (stiffisKnight.transform);
				stiffisKnight.SetAnimationState (Knight.AnimationState.Standing);
				stiffisKnight.transform.position = new Vector2 (504, -160);
				StopAnimations (nettardKnight.transform);
				nettardKnight.transform.position = new Vector2 (604, -160);
				StopAnimations (Camera.main.transform);
				Camera.main.transform.position = new Vector3 (554f, -160f, -10f);
				
				// Same attack-then-death chain as state 7; state 24 forces stiffisKnight's dead
				// pose afterwards.
				nettardKnight.Attack (false, delegate () {
					stiffisKnight.Die (false, delegate () {});
				});
				
				AdvanceState ();
			}
			break;
		case 24:
			if (timeElapsed > 3.0f)
			{
				stiffisKnight.SetAnimationState (Knight.AnimationState.Dead);
				// warryaKnight is placed at x -190, y -172, ready for its walk in state 26.
				warryaKnight.transform.position = new Vector2 (-190, -172);
				WalkKnightTo (new Vector2 (14, -160), 3.5f, nettardKnight);
				
				// The camera pans 540 left in 1 s, from 554 to 14, while nettardKnight walks 590
				// units, from 604 to 14, over 3.5 s.
				Run (new TranslateByAnimation (Camera.main.transform, 1.0f, new Vector2 (-540, 0)));
				
				AdvanceState ();
			}
			break;
		case 25:
			if (timeElapsed > 3.5f)
			{
				audioSource.Stop ();
				StopAnimations (nettardKnight);
				nettardKnight.transform.position = new Vector2 (14, -160);
				
				StopAnimations (Camera.main.transform);
				Camera.main.transform.position = new Vector3 (14f, -160f, -10f);
				ShowDialogueLabel (nettardKnight, true, "Let's go home.\nYour mother is waiting.", 2.0f, 1, new Vector2 (80, 0));
				
				AdvanceState ();
			}
			break;
		case 26:
			if (timeElapsed > 3.5f)
			{
				HideDialogueLabels ();
				StopAnimations (nettardKnight);
				WalkKnightTo (new Vector2 (-286, -160), 3.0f, nettardKnight);
				// The x scale of 4 mirrors warryaKnight for the leftward exit; it keeps its
				// current y, -172 from state 24, while walking to x -286.
				warryaKnight.transform.localScale = new Vector3 (4.0f, 4.0f, 4.0f);
				WalkKnightTo (new Vector2 (-286, warryaKnight.transform.position.y), 2.0f, warryaKnight);
				
				AdvanceState ();
			}
			break;
		case 27:
			if (timeElapsed > 3.0f)
			{
				audioSource.Stop ();
				// Fades chlamydeiKnight, graveKnight and graveKnight's child named Shadow; if
				// FindChild finds no such child it returns null and the line throws.
				Run (new FadeToAnimation (chlamydeiKnight.transform, 0.5f, 0.0f));
				Destroy (graveKnight.GetComponent <Animator> ());
				Run (new FadeToAnimation (graveKnight.transform, 0.5f, 0.0f));
				Run (new FadeToAnimation (graveKnight.transform.FindChild ("Shadow").transform, 0.5f, 0.0f));
				
				// The ending title and credit line fade in as the music starts.
				Run (new UIFadeToAnimation (text2, 0.5f, 1.0f));
				Run (new UIFadeToAnimation (text3, 0.5f, 1.0f));
				MusicManager.SharedInstance.Play ();
				AdvanceState ();
			}
			break;
		case 28:
			if (timeElapsed > 5.0f)
			{
				// Stopping first keeps an unfinished fade-in from fighting the fade-out if a tap
				// arrives within 0.5 s.
				StopAnimations (text2);
				Run (new UIFadeToAnimation (text2, 0.5f, 0.0f));
				StopAnimations (text3);
				Run (new UIFadeToAnimation (text3, 0.5f, 0.0f));
				Run (new UIFadeToAnimation (text4, 0.5f, 1.0f));
				AdvanceState ();
			}
			break;
		case 29:
			// text4 stays up for 10 s unless a tap skips it.
			if (timeElapsed > 10.0f)
			{
				StopAnimations (text4);
				Run (new UIFadeToAnimation (text4, 0.5f, 0.0f));
				AdvanceState ();
			}
			break;
		case 30:
			if (timeElapsed > 4.5f)
			{
				// The final state: after 4.5 s it starts the scene transition with a callback that
				// loads the scene named Main.
				SceneTransition.sharedInstance.FadeIn (delegate () {
					Application.LoadLevel ("Main");
				});
			}
			break;
		}
	}
}
