/*
 * Plays a short timed cutscene with two captions. Start hides both captions and fades in the
 * banner, and Update moves through states 0 to 2 whenever timeElapsed passes each state's
 * threshold. The first step plays the bat-flap sound, the second swaps the captions, and the third
 * fades into the WorldMap scene. Any touch release sets timeElapsed high so the current wait ends
 * on the next frame.
 */
using UnityEngine;

public class Cutscene3Controller : InputController {
    /* Scene objects */
    private Transform banner1;

    /* UI */
    private UITextInstance text1;
    private UITextInstance text2;

    /* Audio */
    public AudioClip batFlapAudioClip;
    private AudioSource audioSource;

    /* State */
    private int state = 0;
    /// <summary>
    /// Seconds since the last state change, reset to 0 on each advance except the last.
    /// </summary>
    private float timeElapsed = 0;

    // Use this for initialization
    void Start () {
        this.Init();
    
        banner1 = GameObject.Find("Banner1").transform; 
    
        UIText cutsceneText = new UIText("CutsceneText", "CutsceneText.png");

        text1 = cutsceneText.addTextInstance("Stiffis Batarangheon is bald.\nVery bald.", 94, 50);
        text1.color = new Color(1f, 1f, 1f, 0f);
        text1.autoRefreshPositionOnScaling = false; 
        text1.alignMode = UITextAlignMode.Center;

        text2 = cutsceneText.addTextInstance("Because of that,\nwe have to fight the enemy armies\ngathered at the Marrow Lands.", 56, 195);
        text2.color = new Color(1f, 1f, 1f, 0f);
        text2.autoRefreshPositionOnScaling = false; 
        text2.alignMode = UITextAlignMode.Center;

        // The banner fades in at once, and state 0 scales it after the first second.
        Run(new FadeToAnimation(banner1, 0.5f, 1f));

        this.audioSource = GetComponent<AudioSource>();
        this.audioSource.volume = PlayerData.SharedInstance.effectsVolume;
    }

    protected override void TouchBegan(Vector2 touchPoint)
    {
    }

    protected override void TouchMoved(Vector2 touchPoint)
    {

    }

    protected override void TouchEnded(Vector2 touchPoint)
    {
      // Skips the current wait; once state reaches 3, no case matches and taps have no further
      // effect.
      timeElapsed = 10000;
    }

    protected override void Update()
    {
      base.Update();
    
      timeElapsed += Time.deltaTime;
    
      switch (state) {
        case 0:
          if (timeElapsed > 1) {
            Run(new UIFadeToAnimation(text1, 0.5f, 1f));
            Run(new UITranslateByAnimation(text1, 4f, new Vector2(0, 40)));
            Run(new ScaleAnimation(banner1, 4f, 1f));
            // The sound plays once, alongside the first caption and the banner scaling.
            audioSource.PlayOneShot(batFlapAudioClip);
            state++;
            timeElapsed = 0;
          }
        break;
        case 1:
          // After 8 s the banner and first caption fade out, and the second caption fades in while
          // moving down 40 units.
          if (timeElapsed > 8) {
            Run(new FadeToAnimation(banner1, 0.5f, 0f));
            Run(new UIFadeToAnimation(text1, 0.5f, 0f));
            Run(new UIFadeToAnimation(text2, 0.5f, 1f));
            Run(new UITranslateByAnimation(text2, 4f, new Vector2(0, -40)));
            state++;
            timeElapsed = 0;
          }
        break;
        case 2:
          // Advancing past the last case makes sure the scene transition is requested only once.
          if (timeElapsed > 10.5f) {
            WorldMapParameters.SharedInstance.zoomIn = false;
            SceneTransition.sharedInstance.FadeIn(delegate() {
              Application.LoadLevel("WorldMap");
            });
            state++;
          }
        break;
      }
    }
}
