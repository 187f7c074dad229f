/*
 * Builds the settings screen: it loads a random mission's map onto this object, wires the reset
 * dialog and all buttons, and slides the buttons down with sounds and a shake. The audio toggles
 * write to PlayerData and update the Off overlays, while back and credits load scenes behind the
 * SceneTransition fade. While resetting is true, every tap handler returns at once; TapReset sets
 * it and the dialog's buttons clear it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsController : AnimatedBehaviour {
    public AudioClip whooshClip;
    public AudioClip chainsClip;
    private AudioSource audioSource;
    public bool resetting;
    
	private void Start() {
        base.Init();
		
		audioSource = GetComponent<AudioSource>();
		audioSource.volume = PlayerData.SharedInstance.effectsVolume;
		
		List<MapNodeMission> missions = DataManager.SharedInstance.missions;
		// Random.Range with ints excludes the upper bound, so the index runs from 0 to Count minus
		// 1; the mission list must not be empty.
		MapNodeMission randomMission = missions[Random.Range(0, missions.Count)];
		
		MapLoader loader = new MapLoader();
		loader.Init(gameObject, randomMission, true, null);

		// The dialog needs this controller so its buttons can clear resetting.
		GameObject.Find("MenuReset").GetComponent<MenuReset>().Init(this);

        GameObject backButtonObject = GameObject.Find("BackButton");
        BottomRightButton backButton = backButtonObject.GetComponent<BottomRightButton>();
        backButton.Init(delegate(Button button) {
            TapBack();
        });
        
        Transform resetButton = GameObject.Find("ResetButton").transform;
		// Reset, credits and top buttons all start after the same 0.2-second delay and slide 250
		// units down over 1.5 seconds, so they land together.
		Run(new SequenceAnimation(new GenericAnimation[] {
			new DelayAnimation(0.2f),
			new TranslateByAnimation(resetButton, 1.5f, new Vector2(0, -250)),
		}));
        
        Transform creditsButton = GameObject.Find("CreditsButton").transform;
		Run(new SequenceAnimation(new GenericAnimation[] {
			new DelayAnimation(0.2f),
			new TranslateByAnimation(creditsButton, 1.5f, new Vector2(0, -250)),
		}));
        
        Transform topButtons = GameObject.Find("TopButtons").transform;
        
		// The Off overlay is hidden only when the volume is exactly 1; for example, 0.5 shows it,
		// as does 0.
		topButtons.FindChild("FxOff").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, (PlayerData.SharedInstance.effectsVolume == 1) ? 0 : 1);
		topButtons.FindChild("MusicOff").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, (PlayerData.SharedInstance.musicVolume == 1) ? 0 : 1);
        
		Run(new SequenceAnimation(new GenericAnimation[] {
            new DelayAnimation(0.2f),
	            		
            new BlockAnimation(delegate() {
            	audioSource.PlayOneShot(whooshClip);
            }),
            
            new TranslateByAnimation(topButtons, 1.5f, new Vector2(0, -250)),
            
            new BlockAnimation(delegate() {
            	// Runs once the top buttons have landed, and starts three follow-ups in parallel.
            	audioSource.PlayOneShot(chainsClip);
            	
            	 // Each shake pair moves by (1, 1) and back in 0.14 seconds, so the buttons end
            	 // where the slide left them.
            	 Run(new SequenceAnimation(
            	 topButtons,
            	 true,
            	 4,
	            
	            	new TranslateByAnimation(topButtons, 0.07f, new Vector2(1, 1)),
	            	new TranslateByAnimation(topButtons, 0.07f, new Vector2(-1, -1))
	            ));
	            
            	// Reset drops another 20 units in 0.15 s and credits 40 in 0.3 s, both at about
            	// 133 units per second, ending 270 and 290 below where they started.
            	Run(new SequenceAnimation(
            		new TranslateByAnimation(resetButton, 0.15f, new Vector2(0, -20)),
            		new SequenceAnimation(
            		resetButton,
            		true,
            		4, 
            		new TranslateByAnimation(resetButton, 0.07f, new Vector2(1, 1)),
            		new TranslateByAnimation(resetButton, 0.07f, new Vector2(-1, -1))
            		)
            	));
            	
	            
                Run(new SequenceAnimation(
                	new TranslateByAnimation(creditsButton, 0.3f, new Vector2(0, -40)),
                	
                	new SequenceAnimation(
                	creditsButton,
                	true,
                	4,
                	
                		new TranslateByAnimation(creditsButton, 0.07f, new Vector2(1, 1)),
                		new TranslateByAnimation(creditsButton, 0.07f, new Vector2(-1, -1))
                	),
                	
                	new BlockAnimation(delegate() {
            			// ButtonsFinal fades in only after the credits button's drop and shake.
            			Run(new FadeToAnimation(GameObject.Find("ButtonsFinal").transform, 1, 1));
            		})
            	));

            })
		}));
		
        // Bounds are fixed boxes given here rather than read from the sprites, so they do not
        // follow the slide or shake. onePress is false, so each button can be tapped again.
        topButtons.FindChild("FxButton").GetComponent<Button>().Init(new Bounds(new Vector3(140, -62, 1), new Vector3(48, 48, 1)), false, delegate(Button button) {
            TapFX();
        });
        
        topButtons.FindChild("MusicButton").GetComponent<Button>().Init(new Bounds(new Vector3(205, -62, 1), new Vector3(48, 48, 1)), false, delegate(Button button) {
            TapMusic();
        });
        
        topButtons.FindChild("AchievementsButton").GetComponent<Button>().Init(new Bounds(new Vector3(364, -62, 1), new Vector3(48, 48, 1)), false, delegate(Button button) {
            TapAchievements();
        });
        
        topButtons.FindChild("LeaderboardsButton").GetComponent<Button>().Init(new Bounds(new Vector3(428, -62, 1), new Vector3(48, 48, 1)), false, delegate(Button button) {
            TapLeaderboards();
        });
        
        GameObject.Find("ResetButton").GetComponent<Button>().Init(new Bounds(new Vector3(284, -134, 1), new Vector3(256, 48, 1)), false, delegate(Button button) {
            TapReset();
        });
        
        GameObject.Find("CreditsButton").GetComponent<Button>().Init(new Bounds(new Vector3(284, -203, 1), new Vector3(256, 48, 1)), false, delegate(Button button) {
            TapCredits();
        });
    }
    
    private void TapBack() {
    	if (resetting) {
    		return;
    	}
    
        // The scene loads only once the cover fade is opaque.
        SceneTransition.sharedInstance.FadeIn(delegate() {
            Application.LoadLevel("Main");
        });
    }
    
    private void TapFX() {
    	if (resetting) {
    		return;
    	}
    
        // Toggles between 0 and 1: a current 0 turns effects on and hides FxOff, and any other
        // value turns them off.
        bool on = PlayerData.SharedInstance.effectsVolume == 0;
        
        Transform topButtons = GameObject.Find("TopButtons").transform;
        topButtons.FindChild("FxOff").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, on ? 0 : 1);
        
        PlayerData.SharedInstance.SetEffectsVolume(on ? 1 : 0);
    }
    
    private void TapMusic() {
    	if (resetting) {
    		return;
    	}
    
        bool on = PlayerData.SharedInstance.musicVolume == 0;
        
        Transform topButtons = GameObject.Find("TopButtons").transform;
        topButtons.FindChild("MusicOff").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, on ? 0 : 1);

        // The volume must be saved before MusicManager.Play, which starts only when musicVolume is
        // above 0.
        PlayerData.SharedInstance.SetMusicVolume(on ? 1 : 0);
        
        if (on)
        	MusicManager.SharedInstance.Play();
        else
        	MusicManager.SharedInstance.Stop();
    }
    
    private void TapAchievements() {
    	if (resetting) {
    		return;
    	}
    
        Social.ShowAchievementsUI();
    }
    
    private void TapLeaderboards() {
    	if (resetting) {
    		return;
    	}
    
        Social.ShowLeaderboardUI();
    }
    
    private void TapReset() {
    	if (resetting) {
    		return;
    	}
    
        // Set before the dialog opens, so every other tap is ignored until one of its buttons
        // clears it.
        resetting = true;
        
        GameObject.Find("MenuReset").GetComponent<MenuReset>().FadeIn();
    }
    
    private void TapCredits() {
    	if (resetting) {
    		return;
    	}
    
        SceneTransition.sharedInstance.FadeIn(delegate() {
            Application.LoadLevel("Credits");
        });
    }
}
