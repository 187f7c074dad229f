/*
 * Plays the pre-battle countdown and then starts the map. Init builds a hidden "3" label and, when
 * the map has a challenge, a hidden title label; it must run before Run. Run puts the map in
 * Countdown state and fades the labels in. It then chains delayed steps that show 3, 2, 1 and GO!
 * with matching sounds at the player's effects volume. Each step starts the next from inside a
 * BlockAnimation, so their order rests on those callbacks. The last step hides the labels,
 * destroys this object and calls map.Run().
 */
using UnityEngine;

public class MapStartCountdown : AnimatedBehaviour
{
	public AudioClip threeAudioClip;
	public AudioClip twoAudioClip;
	public AudioClip oneAudioClip;
	public AudioClip goAudioClip;

	private Map map;
	private UITextInstance countdownLabel;
	private UITextInstance challengeTitleLabel;
	private AudioSource audioSource;

	public void Init (Map map)
	{
		base.Init();
		this.map = map;

		UIToolkit uiToolKit = GameObject.Find("TopUI").transform.FindChild("UIToolkit").GetComponent<UIToolkit>();
		UIText uiTextCountDown = new UIText(uiToolKit, "Countdown", "Countdown.png");
		
		Camera topCamera = GameObject.Find("TopUICamera").GetComponent<Camera>();
		// Placed relative to the top UI camera, with its y negated for the UI coordinates.
		countdownLabel = uiTextCountDown.addTextInstance("3", topCamera.transform.position.x - 22, -topCamera.transform.position.y - 50);
		// Starts fully transparent; Run fades it in.
		countdownLabel.color = new Color(1, 1, 1, 0);
		countdownLabel.alignMode = UITextAlignMode.Center;
		countdownLabel.autoRefreshPositionOnScaling = false; // prevent from moving when scaling

		if (map.challenge != null)
		{
			UIText uiTextMain22 = new UIText(uiToolKit, "Main22", "Main22.png");
			challengeTitleLabel = uiTextMain22.addTextInstance(map.challenge.Title, Camera.main.transform.position.x, Camera.main.transform.position.y - 60);
			challengeTitleLabel.color = new Color(1, 1, 1, 0);
			challengeTitleLabel.alignMode = UITextAlignMode.Center;
			challengeTitleLabel.autoRefreshPositionOnScaling = false; // prevent from moving when scaling
		}

		audioSource = GetComponent<AudioSource>();
	}

	public void Run ()
	{
		map.state = Map.State.Countdown;

		if (challengeTitleLabel != null)
		{
			Run(new UIFadeToAnimation(challengeTitleLabel, 0.2f, 1));
		}
		Run(new SequenceAnimation (
			new DelayAnimation(1f),
			new UIFadeToAnimation(countdownLabel, 0.2f, 1),
			new BlockAnimation(delegate
			                   {
				audioSource.PlayOneShot(threeAudioClip, PlayerData.SharedInstance.effectsVolume);
			}),
			new DelayAnimation(0.8f),
			new BlockAnimation(delegate
			                   {
				// The position is saved and put back, so changing the text does not move the
				// label.
				Vector3 previousPosition = countdownLabel.position;
				countdownLabel.text = "2";
				countdownLabel.position = previousPosition;
				// Shrinking to 0.7 and scaling back to 1 gives each number a pop.
				countdownLabel.scale = new Vector3(0.7f, 0.7f, 0.7f);
				Run(new UIScaleAnimation(countdownLabel, 0.2f, 1f));
				audioSource.PlayOneShot(twoAudioClip, PlayerData.SharedInstance.effectsVolume);
				Run(new SequenceAnimation (
					new DelayAnimation(0.8f),
					new BlockAnimation(delegate
				                   {
						previousPosition = countdownLabel.position;
						countdownLabel.text = "1";
						countdownLabel.position = previousPosition;
						countdownLabel.scale = new Vector3(0.7f, 0.7f, 0.7f);
						Run(new UIScaleAnimation(countdownLabel, 0.2f, 1f));
						audioSource.PlayOneShot(oneAudioClip, PlayerData.SharedInstance.effectsVolume);
						Run(new SequenceAnimation (
						new DelayAnimation(0.8f),
						new BlockAnimation(delegate
						                   {
							// GO! clears the countdown tint and turns the label red.
							map.HideLayerColor("CountdownColorLayer");
							countdownLabel.color = new Color(1, 0, 0);
							
							previousPosition = countdownLabel.position;
							countdownLabel.text = "GO!";
							countdownLabel.position = previousPosition;
							countdownLabel.scale = new Vector3(0.7f, 0.7f, 0.7f);
							Run(new UIScaleAnimation(countdownLabel, 0.2f, 1f));
							audioSource.PlayOneShot(goAudioClip, PlayerData.SharedInstance.effectsVolume);
							Run(new SequenceAnimation (
							new DelayAnimation(0.6f),
							new UIFadeToAnimation(countdownLabel, 0.4f, 0),
							new BlockAnimation(delegate
							                   {
								countdownLabel.hidden = true;
								if (challengeTitleLabel != null)
								{
									// The map runs the title's fade, as this object is gone by then.
									map.Run(new SequenceAnimation (
										new UIFadeToAnimation(challengeTitleLabel, 0.2f, 0),
										new BlockAnimation(delegate
										                   {
											challengeTitleLabel.hidden = true;
										})
										));
								}
								// The map must not start until the countdown object is gone.
								Destroy(gameObject);
								map.Run();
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
