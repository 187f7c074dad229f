/*
 * Plays the opening cutscene as a timed state machine. Start sets up two scaled knights, two
 * banners and four hidden text blocks. On each frame, Update checks whether timeElapsed has passed
 * the current state's threshold; if so, it fires fades, moves, knight walks and sounds, advances
 * state and resets the timer. A touch sets timeElapsed to 10000, so the next frame passes whatever
 * threshold is current and skips ahead one step. The final step sets the world map to zoom in and
 * fades to the WorldMap scene.
 */
using UnityEngine;

public class Cutscene1Controller : InputController
{
	
	public AudioClip birdFlapAudioClip;
	public AudioClip stepsAudioClip;
	public AudioClip boilingWaterAudioClip;
	
	Transform banner1;
	Transform banner2;
	UITextInstance text1;
	UITextInstance text2;
	UITextInstance text3;
	UITextInstance text4;
	Knight nettardKnight;
	Knight gooseKnight;
	
	AudioSource audioSource;
	
	/// <summary>
	/// The current step, from 0 to 6. At 7 no case matches and Update only advances the timer.
	/// </summary>
	int state;
	/// <summary>
	/// Seconds since the current step began. Every transition except the last resets it to 0.
	/// </summary>
	float timeElapsed;
	
	void Start ()
	{
		Init();
		
		nettardKnight = GameObject.Find("NettardStorkerKnight").GetComponent<Knight>();
		nettardKnight.Init("NettardStorker", nettardKnight.transform.position, false);
		nettardKnight.transform.localScale = new Vector3(4, 4, 4);
		
		gooseKnight = GameObject.Find("GooseBoilerKnight").GetComponent<Knight>();
		gooseKnight.Init("GooseBoiler", gooseKnight.transform.position, true);
		// The negative x scale mirrors this knight horizontally relative to the other knight.
		gooseKnight.transform.localScale = new Vector3(-4, 4, 4);
		
		banner1 = GameObject.Find("Banner1").transform;
		
		UIText cutsceneText = new UIText("CutsceneText", "CutsceneText.png");
		text1 = cutsceneText.addTextInstance("For centuries House Storker\nhas ruled the Up Lands\nwith justice and honor.", 89, 50);
		// Each text starts fully transparent, and its step in Update fades it in.
		text1.color = new Color(1, 1, 1, 0);
		text1.autoRefreshPositionOnScaling = false;
		text1.alignMode = UITextAlignMode.Center;
		text2 = cutsceneText.addTextInstance("But now, a disturbing rumor has\nreached the head of the house,\nLord Nettard Storker.", 65, 195);
		text2.color = new Color(1, 1, 1, 0);
		text2.autoRefreshPositionOnScaling = false;
		text2.alignMode = UITextAlignMode.Center;
		
		banner2 = GameObject.Find("Banner2").transform;
		text3 = cutsceneText.addTextInstance("House Boiler, sworn to\nthe Storkers, have kept the\nforbidden practice of boiling\npeasants alive!", 89, 50);
		text3.color = new Color(1, 1, 1, 0);
		text3.autoRefreshPositionOnScaling = false;
		text3.alignMode = UITextAlignMode.Center;
		text4 = cutsceneText.addTextInstance("Lord Nettard Storker now prepares\nthe march to demand the truth\nfrom Lord Goose Boiler!", 45, 195);
		text4.color = new Color(1, 1, 1, 0);
		text4.autoRefreshPositionOnScaling = false;
		text4.alignMode = UITextAlignMode.Center;
		
		Run(new FadeToAnimation(banner1, 0.5f, 1));

		audioSource = GetComponent<AudioSource>();
		audioSource.volume = PlayerData.SharedInstance.effectsVolume;
	}
	
	protected override void TouchBegan(Vector2 touchPoint) {}
	protected override void TouchMoved(Vector2 touchPoint) {}
	protected override void TouchEnded(Vector2 touchPoint) {
		// This value is far above every threshold (the largest is 10.5), so the current step fires
		// on the next Update.
		timeElapsed = 10000;
	}
	
	protected override void Update ()
	{		
		base.Update ();
		
		timeElapsed += Time.deltaTime;
		switch(state)
		{
		case 0:
			// Untouched timeline: step 0 fires after 1 s, step 1 after another 8 s, and step 2
			// after another 6.5 s. So the second text starts fading out about 15.5 s in.
			if(timeElapsed > 1)
			{
				Run(new UIFadeToAnimation(text1, 0.5f, 1));
				Run(new UITranslateByAnimation(text1, 4, new Vector2(0, 40)));
				Run (new ScaleAnimation(banner1, 4, 1));
				audioSource.PlayOneShot(birdFlapAudioClip);
				state++;
				timeElapsed = 0;
			}
			break;
		case 1:
			if(timeElapsed > 8)
			{
				Run(new FadeToAnimation(banner1, 0.5f, 0));
				Run(new UIFadeToAnimation(text1, 0.5f, 0));
				Run(new UIFadeToAnimation(text2, 0.5f, 1));
				Run(new UITranslateByAnimation(text2, 4, new Vector2(0, -40)));
				nettardKnight.SetAnimationState(Knight.AnimationState.Walking);
				Run(new SequenceAnimation(nettardKnight.transform, 
				    new TranslateToAnimation(nettardKnight.transform, 4, new Vector2(284, -160)),
				    new BlockAnimation(() => {
					nettardKnight.Stop(false, false);
				})));
				audioSource.PlayOneShot(stepsAudioClip);
				state++;
				timeElapsed = 0;
			}
			break;
		case 2:
			if(timeElapsed > 6.5f)
			{
				Run(new UIFadeToAnimation(text2, 0.5f, 0));
				
				// Stops the walk begun in step 1 in case it was skipped before it finished. Then
				// it fades out the knight and its shadow.
				StopAnimations(nettardKnight.transform);
				nettardKnight.SetAnimationState(Knight.AnimationState.Standing);
				Run(new FadeToAnimation(nettardKnight.transform.FindChild("Shadow"), 0.5f, 0));
				Run(new SequenceAnimation(nettardKnight.transform, 
				    new FadeToAnimation(nettardKnight.transform, 0.5f, 0),
				    new BlockAnimation(() => {
						StopAnimations(nettardKnight.transform);
					})));
				state++;
				timeElapsed = 0;
			}
			break;
		case 3:
			if(timeElapsed > 0.5f)
			{
				Run(new FadeToAnimation(banner2, 0.5f, 1));
				state++;
				timeElapsed = 0;
			}
			break;
		case 4:
			if(timeElapsed > 0.5f)
			{
				Run(new UIFadeToAnimation(text3, 0.5f, 1));
				Run(new UITranslateByAnimation(text3, 4, new Vector2(0, 40)));
				Run (new ScaleAnimation(banner2, 4, 1));
				audioSource.PlayOneShot(boilingWaterAudioClip);
				state++;
				timeElapsed = 0;
			}
			break;
		case 5:
			if(timeElapsed > 6.5f)
			{
				Run(new FadeToAnimation(banner2, 0.5f, 0));
				Run(new UIFadeToAnimation(text3, 0.5f, 0));
				Run(new UIFadeToAnimation(text4, 0.5f, 1));
				Run(new UITranslateByAnimation(text4, 4, new Vector2(0, -40)));
				gooseKnight.SetAnimationState(Knight.AnimationState.Walking);
				// Parks the faded knight at x 668. From there it later walks back to x 284.
				nettardKnight.transform.position = new Vector2(668, -160);
				audioSource.PlayOneShot(stepsAudioClip);
				Run(new SequenceAnimation(gooseKnight.transform, 
				    new TranslateToAnimation(gooseKnight.transform, 4, new Vector2(284, -160)),
				    new BlockAnimation(() => {
						gooseKnight.Stop(true, false);
						// Once the goose knight stops, it waits 1 s, flips to scale +4 and walks
						// to x -100 over 2 s. Meanwhile the other knight is made opaque again,
						// undoing the fade from step 2, and walks in.
						Run (new SequenceAnimation(gooseKnight.transform,
						     new DelayAnimation(1),
						     new BlockAnimation(() => {
						         gooseKnight.transform.localScale = new Vector3(4, 4, 4);
								 gooseKnight.SetAnimationState(Knight.AnimationState.Walking);
							
								 nettardKnight.GetComponent<SpriteRenderer>().color = Color.white;
								 nettardKnight.transform.FindChild("Shadow").GetComponent<SpriteRenderer>().color = Color.white;
							
							     nettardKnight.SetAnimationState(Knight.AnimationState.Walking);
							     Run(new SequenceAnimation(nettardKnight.transform, 
							      new TranslateToAnimation(nettardKnight.transform, 4, new Vector2(284, -160)),
							      new BlockAnimation(() => {
								 nettardKnight.Stop(false, false);
							})));
							 audioSource.PlayOneShot(stepsAudioClip);
						     }),
							 new TranslateToAnimation(gooseKnight.transform, 2, new Vector2(-100, -160)))
							);
					})));
				state++;
				timeElapsed = 0;
			}
			break;
		case 6:
			// The state is incremented without resetting the timer, so this scene transition fires
			// only once.
			if(timeElapsed > 10.5f)
			{
				WorldMapParameters.SharedInstance.zoomIn = true;
				SceneTransition.sharedInstance.FadeIn(() => { Application.LoadLevel("WorldMap");});
				state++;
			}
			break;
		}
	}
}
