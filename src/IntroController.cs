/*
 * Runs once when the intro scene starts. It sets app-wide options, activates Google Play Games and
 * picks the nearest of two fixed resolutions. Then it starts sign-in and plays a chained logo
 * animation that ends by loading the "Main" scene. Each stage begins from a BlockAnimation at the
 * end of the one before it, so the whole intro is one nested chain started here.
 */
using UnityEngine;

public class IntroController : AnimatedBehaviour
{
	void Start()
	{
		Init();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// This is set before PlayerData.SharedInstance is first read below, where the save file
		// may be deserialized.
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		Application.targetFrameRate = 60;

		// Activate Google Play
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate();

		// Force resolution
		float ratioIPhone = 1.5f; // 480:320
		float ratioIPhonePlus = 568/320f; // 16:9
		float currentRatio = (float)Screen.width / Screen.height;
		
		// A 1136x640 screen has a ratio of 1.775, which is 0 from 568/320 and 0.275 from 1.5, so
		// 568x320 is chosen. A 960x640 screen picks 480x320.
		if (Mathf.Abs(currentRatio - ratioIPhone) < Mathf.Abs(currentRatio - ratioIPhonePlus))
		{
			Screen.SetResolution(480, 320, true);
		}
		else
		{
			Screen.SetResolution(568, 320, true);
		}

		// Authenticate
		Social.localUser.Authenticate(delegate(bool success)
		{
			if (!success)
			{
				Debug.Log("Failed to authenticate.");
			}
		});

		AudioSource audioSource = GetComponent<AudioSource>();
		// This is the first read of PlayerData here, so it may load the save file or create and
		// save a new one.
		audioSource.volume = PlayerData.SharedInstance.effectsVolume;
		Transform initialLine = GameObject.Find("InitialLine").transform;
		Run(new SequenceAnimation(
			new FadeToAnimation(initialLine, 0.05f, 1f),
			new ScaleAnimation(initialLine, 0.6f, 27.125f, 1f),
			new BlockAnimation(delegate
			{
				audioSource.Play();
				Destroy(initialLine.gameObject);

				Transform noise = GameObject.Find("Noise").transform;
				noise.GetComponent<SpriteRenderer>().color = UnityEngine.Color.white;
				Transform lineSplitTop = GameObject.Find("LineSplitTop").transform;
				lineSplitTop.GetComponent<SpriteRenderer>().color = UnityEngine.Color.white;
				Transform lineSplitBottom = GameObject.Find("LineSplitBottom").transform;
				lineSplitBottom.GetComponent<SpriteRenderer>().color = UnityEngine.Color.white;

				// Makes the noise flicker by switching between mirrored and normal x scale, with
				// 0.15 s pauses.
				Run(new SequenceAnimation(noise, true,
					new BlockAnimation(delegate
					{
						noise.localScale = new Vector3(-1f, 1f, 1f);
					}),
					new DelayAnimation(0.15f),
					new BlockAnimation(delegate
					{
						noise.localScale = new Vector3(1f, 1f, 1f);
					}),
					new DelayAnimation(0.15f)
				));
				// The two split lines move 165 units apart in 0.5 s. Only the bottom line's
				// sequence carries the chain on to the logo.
				Run(new TranslateByAnimation(lineSplitTop, 0.5f, new Vector2(0f, 165f)));
				Run(new SequenceAnimation(
					new TranslateByAnimation(lineSplitBottom, 0.5f, new Vector2(0f, -165f)),
					new DelayAnimation(1f),
					new BlockAnimation(delegate
					{
						Transform logoBackground = GameObject.Find("LogoBackground").transform;
						Run(new SequenceAnimation(
							new FadeToAnimation(logoBackground, 1f, 1f),
							new BlockAnimation(delegate
							{
								Transform logoFinal = GameObject.Find("LogoFinal").transform;
								Run(new SequenceAnimation(
									new FadeToAnimation(logoFinal, 1f, 1f),
									new DelayAnimation(2.5f),
									new BlockAnimation(delegate
									{
										SceneTransition.sharedInstance.FadeIn(delegate
										{
											Application.LoadLevel("Main");
										});
									})
								));
							})
						));
					})
				));
			})
		));
	}
}
