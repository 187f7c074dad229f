/*
 * Drives the challenge-selection screen. Start builds one button per challenge in a grid, picks a
 * default selection, loads a preview map for it and slides each element down 250 units with a
 * short shake. Tapping a button swaps the preview map behind a fading colour layer and updates the
 * title. The play button stores the selected challenge and its mission in MapParameters, then
 * loads the Map scene. The field selectedChallengeButton is shared state, read by the preview, the
 * title, the help hand and the play action.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengesController : AnimatedBehaviour
{
	
	public AudioClip whooshClip;
	public AudioClip chainsClip;
	public AudioClip battleStartClip;
	
	Transform selectedSprite;
	AudioSource audioSource;
	UITextInstance challengeTitleLabel;
	List<ChallengeButton> challengeButtons;
	/// <summary>
	/// The current choice. Start sets it, each tap replaces it, and TapPlay and the help-hand block
	/// read it.
	/// </summary>
	ChallengeButton selectedChallengeButton;
	HelpHand helpHand;
	
	Map map;
	
	void Start()
	{
		// Base setup happens first, before any animation below is queued with Run.
		Init();

		audioSource = GetComponent<AudioSource>();
		audioSource.volume = PlayerData.SharedInstance.effectsVolume;

		GameObject backButton = GameObject.Find("BackButton");
		BottomRightButton backButtonComponent = backButton.GetComponent<BottomRightButton>();
		backButtonComponent.Init((origin) => {TapBack();});

		GameObject helpHandObject = GameObject.Find("HelpHand");
		helpHand = helpHandObject.GetComponent<HelpHand>();
		helpHand.Init();
				
		Transform playButton = GameObject.Find("PlayButton").transform;
		// The touch bounds are given explicitly: centred at (284,-263), 256 by 48 in size, rather
		// than taken from the button's position.
		playButton.GetComponent<Button>().Init(new Bounds(new Vector3(284, -263, 1), new Vector3(256, 48, 1)), true, (origin) => {TapPlay();});

		Transform panelBackground = GameObject.Find("PanelBackground").transform;
		Transform panelFinal = GameObject.Find("PanelFinal").transform;
		Run(new SequenceAnimation(
			new DelayAnimation(0.2f),
			new BlockAnimation(() => {
				audioSource.PlayOneShot(whooshClip);
			}),
			new TranslateByAnimation(panelBackground, 1.5f, new Vector2(0.0f, -250.0f)),
			new BlockAnimation(() => {
				audioSource.PlayOneShot(chainsClip);
				// Each shake is a +1 step followed by a -1 step, a net zero offset, so the panel
				// ends where the slide left it.
				Run(new SequenceAnimation(panelBackground, true, 2,
					new TranslateByAnimation(panelBackground, 0.07f, new Vector2(1.0f, 1.0f)),
					new TranslateByAnimation(panelBackground, 0.07f, new Vector2(-1.0f, -1.0f))
				));
				Run(new SequenceAnimation(
					new TranslateByAnimation(playButton, 0.15f, new Vector2(0.0f, -20.0f)),
					new SequenceAnimation(playButton, true, 2,
						new TranslateByAnimation(playButton, 0.07f, new Vector2(1.0f, 1.0f)),
						new TranslateByAnimation(playButton, 0.07f, new Vector2(-1.0f, -1.0f))
					),
					new FadeToAnimation(panelFinal, 1.0f, 1.0f),
					new BlockAnimation(() => {
						// This block runs only after the panel and play-button animations finish.
						// It reads selectedChallengeButton at that moment, so the hand points at
						// whatever is selected then, offset 7 units right and 30 units down.
						helpHand.transform.position = new Vector2(selectedChallengeButton.transform.position.x + 7.0f, selectedChallengeButton.transform.position.y - 30.0f);
						helpHand.Blink();
					})
				));
			})
		));
		Run(new SequenceAnimation(
			new DelayAnimation(0.2f),
			new TranslateByAnimation(playButton, 1.5f, new Vector2(0.0f, -250.0f))
		));
		
		selectedSprite = GameObject.Find("ChallengeSelected").transform;
		
		challengeButtons = new List<ChallengeButton>();
		// This is the grid origin. Buttons step 45 units to the right and wrap to a new row every
		// 8. For example, after the eighth button i is 8, so the ninth button starts at (127,132).
		Vector2 challengeButtonPosition = new Vector2(127.0f, 177.0f);
		int i = 0;
		foreach (Challenge challengeToProcess in DataManager.SharedInstance.challenges) {
			GameObject newButton = (GameObject)Instantiate(Resources.Load("ChallengeButton"), challengeButtonPosition, Quaternion.identity);
			ChallengeButton challengeButton = newButton.GetComponent<ChallengeButton>();
			challengeButton.Init(challengeToProcess, TapChallengeButton);
			challengeButtons.Add(challengeButton);
			Run(new SequenceAnimation(
				new DelayAnimation(0.2f),
				new TranslateByAnimation(challengeButton.transform, 1.5f, new Vector2(0.0f, -250.0f)),
				new SequenceAnimation(challengeButton.transform, true, 2,
					new TranslateByAnimation(challengeButton.transform, 0.07f, new Vector2(1.0f, 1.0f)),
					new TranslateByAnimation(challengeButton.transform, 0.07f, new Vector2(-1.0f, -1.0f))
				),
				new BlockAnimation(() => {
					// Touch bounds are set only after the slide and shake finish, so they are
					// taken from the button's final position.
					challengeButton.bounds = new Bounds(challengeButton.transform.position, new Vector3(48.0f, 48.0f, 1.0f));
				})
			));
			// The default selection is the first challenge, in list order, that the player has not
			// completed.
			if(selectedChallengeButton == null && !PlayerData.SharedInstance.CompletedChallenge(challengeToProcess.challengeId)){
				selectedChallengeButton = challengeButton;
			}
			challengeButtonPosition.x += 45.0f;
			i++;
			if(i % 8 == 0)
			{
				challengeButtonPosition = new Vector2(127.0f, challengeButtonPosition.y - 45.0f);
			}
		}
		
		// If every challenge is completed, the last button is used. This requires the challenge
		// list to hold at least one entry.
		if(selectedChallengeButton == null)
		{
			selectedChallengeButton = challengeButtons[challengeButtons.Count - 1];
		}
		selectedSprite.transform.position = selectedChallengeButton.transform.position;
		
		// Loads the selected mission's map as the preview. TapChallengeButton later replaces it
		// through the map field.
		MapLoader mapLoader = new MapLoader();
		mapLoader.Init(gameObject, selectedChallengeButton.challenge.mission, true, null);
		map = mapLoader.map;
		
		Run(new SequenceAnimation(
			new DelayAnimation(0.2f),
			new TranslateByAnimation(selectedSprite.transform, 1.5f, new Vector2(0.0f, -250.0f)),
			new SequenceAnimation(selectedSprite, true,
			      new FadeToAnimation(selectedSprite, 0.6f, 1.0f),
			      new DelayAnimation(0.35f),
			      new FadeToAnimation(selectedSprite, 0.6f, 0.0f),
			      new DelayAnimation(0.2f)
			)
		));
		
		UIText challengeTitleLabelObject = new UIText("Main20", "Main20.png");
		challengeTitleLabel = challengeTitleLabelObject.addTextInstance(selectedChallengeButton.challenge.Title, 164, -60);
		challengeTitleLabel.alignMode = UITextAlignMode.Center;
		Run(new SequenceAnimation(
			new DelayAnimation(0.2f),
			new UITranslateByAnimation(challengeTitleLabel, 1.5f, new Vector2(0.0f, -250.0f)),
			new SequenceAnimation(challengeTitleLabel, true, 2,
				new UITranslateByAnimation(challengeTitleLabel, 1.5f, new Vector2(1.0f, 1.0f)),
				new UITranslateByAnimation(challengeTitleLabel, 1.5f, new Vector2(-1.0f, -1.0f))
			)
		));
	}
	
	void TapBack()
	{
		SceneTransition.sharedInstance.FadeIn(() => {Application.LoadLevel("Main");});
	}
	
	void TapPlay()
	{
		MusicManager.SharedInstance.Stop();
		
		audioSource.PlayOneShot(battleStartClip);
		// MapParameters carries the chosen mission and challenge into the Map scene.
		MapParameters.SharedInstance.mission = selectedChallengeButton.challenge.mission;
		MapParameters.SharedInstance.challenge = selectedChallengeButton.challenge;
		SceneTransition.sharedInstance.FadeIn(() => {Application.LoadLevel("Map");});
	}
	
	void TapChallengeButton(Button origin)
	{
		selectedChallengeButton = (ChallengeButton)origin;
		helpHand.Hide();
		
		// The highlight's animations are stopped and its colour reset to opaque white. This keeps
		// it visible at the new spot whatever point the fade had reached.
		StopAnimations(selectedSprite);
		selectedSprite.GetComponent<SpriteRenderer>().color = Color.white;
		selectedSprite.transform.position = selectedChallengeButton.transform.position;
		
		Transform colorLayer = GameObject.Find("ColorLayer").transform;
		StopAnimations(colorLayer.transform);
		// The colour layer fades to opaque in 0.2 s, the map is swapped while it covers the view,
		// then the layer fades back out. Stopping its earlier animations first keeps quick taps
		// from stacking fades.
		Run(new SequenceAnimation(colorLayer,
			new FadeToAnimation(colorLayer, 0.2f, 1.0f),
			new BlockAnimation(() => {
				Destroy(map.gameObject);
				
				MapLoader mapLoader = new MapLoader();
				mapLoader.Init(gameObject, selectedChallengeButton.challenge.mission, true, null);
				map = mapLoader.map;
				
				// The label's position is saved before the text change and restored after it, so
				// the label stays where it is now.
				Vector2 previousChallengeTitleLabelPosition = challengeTitleLabel.position;
				challengeTitleLabel.text = selectedChallengeButton.challenge.Title;
				challengeTitleLabel.position = previousChallengeTitleLabelPosition;
			}),
		 	new FadeToAnimation(colorLayer, 0.2f, 0.0f)
		));
	}
}
