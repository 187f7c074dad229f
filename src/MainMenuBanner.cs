/*
 * Builds and animates the main menu banner. Init picks one of two play buttons and final banners,
 * depending on whether the last campaign mission has data. When it does, the challenges button is
 * also shown and enabled. Then one animation chain swings the banner into place and shakes it on
 * impact. Next the four sword arms slide out, the buttons drop and jiggle, and finally the final
 * banner and the colour layer fade in. All sounds share one AudioSource, whose volume is read once
 * from PlayerData here.
 */
using UnityEngine;

public class MainMenuBanner : AnimatedBehaviour
{
	public AudioClip wooshAudioClip;
	public AudioClip swordsAudioClip;
	public AudioClip thumpAudioClip;
	public AudioClip chainsAudioClip;
	public AudioClip battleStartAudioClip;

	private Transform arm1;
	private Transform arm2;
	private Transform arm3;
	private Transform arm4;
	private Transform playButton;
	private Transform challengesButton;
	private Transform bannerFinal;

	public override void Init()
	{
		base.Init();

		AudioSource audioSource = GetComponent<AudioSource>();
		audioSource.volume = PlayerData.SharedInstance.effectsVolume;
		arm1 = transform.FindChild("Arm1");
		arm2 = transform.FindChild("Arm2");
		arm3 = transform.FindChild("Arm3");
		arm4 = transform.FindChild("Arm4");
		challengesButton = transform.FindChild("ChallengeButton");

		bool finishedCampaign = PlayerData.SharedInstance.FinishedCampaign();
		if (finishedCampaign)
		{
			playButton = transform.FindChild("PlayChallengeButton");
			challengesButton.GetComponent<SpriteRenderer>().color = UnityEngine.Color.white;
			// Hit areas use the Globals design space, where y runs from -320 to 0, so x 284 is the
			// horizontal centre of the 568-wide screen.
			challengesButton.GetComponent<Button>().Init(new Bounds(new Vector3(284f, -280f, 0f), new Vector3(200f, 45f, 1f)), delegate(Button button)
			{
				// The 0.5 s pause lets the battle sound start before the scene fade begins.
				Run(new SequenceAnimation(
					new BlockAnimation(delegate
					{
						audioSource.PlayOneShot(battleStartAudioClip);
					}),
					new DelayAnimation(0.5f),
					new BlockAnimation(delegate
					{
						SceneTransition.sharedInstance.FadeIn(delegate
						{
							Application.LoadLevel("Challenges");
						});
					})
				));
			});
			bannerFinal = UnityEngine.GameObject.Find("BannerFinalChallenge").transform;
		}
		else
		{
			playButton = transform.FindChild("PlayButton");
			bannerFinal = UnityEngine.GameObject.Find("BannerFinal").transform;
		}

		playButton.GetComponent<Button>().Init(new Bounds(new Vector3(284f, -216f, 0f), new Vector3(200f, 55f, 1f)), delegate(Button button)
		{
			Run(new SequenceAnimation(
				new BlockAnimation(delegate
				{
					audioSource.PlayOneShot(battleStartAudioClip);
				}),
				new DelayAnimation(0.5f),
				new BlockAnimation(delegate
				{
					// The first mission is treated as the tutorial. With no MissionData the player
					// has never finished it, so the first cutscene plays. Otherwise the world map
					// opens with its zoom-in flag set before the fade.
					MapNodeMission tutorial = DataManager.SharedInstance.missions[0];
					MissionData missionData = PlayerData.SharedInstance.GetMissionData(tutorial);
					if (missionData == null)
					{
						SceneTransition.sharedInstance.FadeIn(delegate
						{
							Application.LoadLevel("Cutscene1");
						});
					}
					else
					{
						WorldMapParameters.SharedInstance.zoomIn = true;
						SceneTransition.sharedInstance.FadeIn(delegate
						{
							Application.LoadLevel("WorldMap");
						});
					}
				})
			));
		});
		// Only the chosen play button is tinted white here.
		playButton.GetComponent<SpriteRenderer>().color = UnityEngine.Color.white;
		
		// Turns the banner -90 degrees about (-100, -30). The RotateAroundAnimation below turns it
		// +90 about the same point, back to where it was placed.
		transform.RotateAround(new Vector3(-100f, -30f, 0f), Vector3.forward, -90f);
		// The BlockAnimation starts the swing chain separately. Its 1 s rotation ends just before
		// the thump, which fires 1.06 s later and is followed by two quick shakes.
		Run(new SequenceAnimation(transform,
			new DelayAnimation(1f),
			new BlockAnimation(delegate
			{
				audioSource.PlayOneShot(wooshAudioClip);
				Run(new SequenceAnimation(transform,
					new RotateAroundAnimation(transform, 1f, new UnityEngine.Vector3(-100f, -30f, 0f), 90f),
					new DelayAnimation(0.2f),
					new BlockAnimation(delegate
					{
						audioSource.PlayOneShot(swordsAudioClip);
						Run(new TranslateByAnimation(arm1, 0.7f, new Vector2(-90f, 90f)));
						Run(new TranslateByAnimation(arm2, 0.7f, new Vector2(-90f, -90f)));
						Run(new TranslateByAnimation(arm3, 0.7f, new Vector2(90f, -90f)));
						// Each arm moves 90 units diagonally outwards in 0.7 s. They all last the
						// same time, so arm4's sequence can safely run the follow-up for all four.
						Run(new SequenceAnimation(
							new TranslateByAnimation(arm4, 0.7f, new Vector2(90f, 90f)),
							new BlockAnimation(delegate
							{
								// Arms are snapped to exact final positions once the slides end.
								arm1.transform.position = new Vector2(112f, -37f);
								arm2.transform.position = new Vector2(112f, -174f);
								arm3.transform.position = new Vector2(457f, -174f);
								arm4.transform.position = new Vector2(457f, -37f);
								audioSource.PlayOneShot(chainsAudioClip);

								// Play button animation.
								Run(new SequenceAnimation(
									new TranslateToAnimation(playButton, 0.5f, new Vector2(playButton.transform.position.x, playButton.transform.position.y - 62f)),
									new SequenceAnimation(playButton, true, 4,
										new TranslateByAnimation(playButton, 0.07f, new Vector2(1f, 1f)),
										new TranslateByAnimation(playButton, 0.07f, new Vector2(-1f, -1f))
									)
								));

								// Challenge button animation.
								if (finishedCampaign)
								{
									Run(new SequenceAnimation(
										new TranslateToAnimation(challengesButton, 0.5f, new Vector2(playButton.transform.position.x, playButton.transform.position.y - 117f)),
										new SequenceAnimation(challengesButton, true, 4,
											new TranslateByAnimation(challengesButton, 0.07f, new Vector2(1f, 1f)),
											new TranslateByAnimation(challengesButton, 0.07f, new Vector2(-1f, -1f))
										)
									));
								}
								
								// After 1 s the final banner fades in, then the ColorLayer fades
								// toward 0.47.
								Run(new SequenceAnimation(
									new DelayAnimation(1f),
									new FadeToAnimation(bannerFinal, 1f, 1f),
									new FadeToAnimation(UnityEngine.GameObject.Find("ColorLayer").transform, 1f, 0.47f)
								));
							})
						));
					})
				));
			}),
			new DelayAnimation(1.06f),
			new BlockAnimation(delegate
			{
				audioSource.PlayOneShot(thumpAudioClip);
			}),
			new SequenceAnimation(transform,
				new TranslateByAnimation(transform, 0.04f, new UnityEngine.Vector2(2f, 3f)),
				new TranslateByAnimation(transform, 0.04f, new UnityEngine.Vector2(-2f, -3f))
			),
			new SequenceAnimation(transform,
				new TranslateByAnimation(transform, 0.04f, new UnityEngine.Vector2(2f, 3f)),
				new TranslateByAnimation(transform, 0.04f, new UnityEngine.Vector2(-2f, -3f))
			)
		));
	}
}
