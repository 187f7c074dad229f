/*
 * Plays a timed, state-driven cutscene with one interactive step. Start hides every caption, holds
 * references to the scene objects and fades in the cup. Update then advances an integer state
 * whenever timeElapsed passes that state's threshold, starting fade, move and scale animations and
 * resetting the timer. A touch release either skips the current wait or, in state 6, turns a swipe
 * into a signed speed for the spinning wheel. The wheel slows itself each frame; once it stops,
 * its angle picks a name and line for the queen, and the last state fades into the WorldMap scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Cutscene2Controller : InputController
{
  /* Scene objects */
  private Transform cup;
  private Transform banner;

  /* UI */
  private UITextInstance text1;
  private UITextInstance text2;
  private UITextInstance helpText;
  private UITextInstance text3;
  private UITextInstance text4;
  private UITextInstance text5;
  private UITextInstance text6;
  private UITextInstance chlamydeiDialogueLabel;
  private Cutscene2SpinningWheel spinningWheel;
  private Transform spinningWheelOverlay;
  private HelpHand helpHand;

  /* Extra sprites */
  private AnimationKnight chlamydeiKnight;

  /* Swipe */
  private Vector2 spinStartPoint;
  /// <summary>
  /// Written by TouchBegan in state 6 only and read by TouchEnded to measure how long the swipe
  /// took.
  /// </summary>
  private DateTime spinStartDate;

  /* Audio */
  private AudioSource audioSource;
  public AudioClip stepsAudioClip;

  /* State */
  private int state = 0;
  /// <summary>
  /// Seconds since the last state change; it is reset to 0 on each timed advance and set to 10000
  /// by a tap, so the next threshold check passes at once.
  /// </summary>
  private float timeElapsed = 0;

  void Start()
  {
    this.Init();

    chlamydeiKnight =  GameObject.Find("ChlamydeiLambasterKnight").GetComponent<AnimationKnight>();
    chlamydeiKnight.Init("ChlamydeiLambaster", chlamydeiKnight.transform.position, true);
    // A negative x scale mirrors the knight horizontally; state 8 sets it back to positive before
    // she walks off.
    chlamydeiKnight.transform.localScale = new Vector3(-4, 4, 4); 

    cup = GameObject.Find("Cup").transform; 

    UIText cutsceneText = new UIText("CutsceneText", "CutsceneText.png");

    text1 = cutsceneText.addTextInstance("King Robbard Batarangheon\nis dead!", 89, 50);
    // Every caption starts with alpha 0 and is shown later by a UIFadeToAnimation in Update; the
    // colour values are the same for all of them.
    text1.color = new Color(1f, 1f, 1f, 0f);
    text1.autoRefreshPositionOnScaling = false; 
    text1.alignMode = UITextAlignMode.Center;

    text2 = cutsceneText.addTextInstance("Cause of death?\nProbably poison.\nOr a wild boar.", 65, 195);
    text2.color = new Color(1f, 1f, 1f, 0f);
    text2.autoRefreshPositionOnScaling = false; 
    text2.alignMode = UITextAlignMode.Left;

    spinningWheel = GameObject.Find("SpinningWheel").GetComponent<Cutscene2SpinningWheel>();
    spinningWheel.Init();
 
    UIText textMain18 = new UIText("Main18", "Main18.png");

    chlamydeiDialogueLabel = textMain18.addTextInstance("Who shall I\nsleep with\ntonight?", 74, 210);
    chlamydeiDialogueLabel.color = new Color(1f, 1f, 1f, 0f);
    chlamydeiDialogueLabel.autoRefreshPositionOnScaling = false; 
    chlamydeiDialogueLabel.alignMode = UITextAlignMode.Left;

    text3 = cutsceneText.addTextInstance("Queen Chlamydei Lambaster\nis claiming the throne for\nher son Jaffa.", 89, 50);
    text3.color = new Color(1f, 1f, 1f, 0f);
    text3.autoRefreshPositionOnScaling = false; 
    text3.alignMode = UITextAlignMode.Center;

    helpText = cutsceneText.addTextInstance("Swipe to spin\nthe wheel.", 64, 33);
    helpText.color = new Color(1f, 1f, 1f, 0f);
    helpText.autoRefreshPositionOnScaling = false; 
    helpText.alignMode = UITextAlignMode.Center;

    GameObject helpHandObject = Instantiate(Resources.Load("HelpHand"), Vector3.zero, Quaternion.identity) as GameObject;
    helpHandObject.layer = LayerMask.NameToLayer("Default");
    helpHandObject.transform.FindChild("HandSprite").gameObject.layer = LayerMask.NameToLayer("Default");
    helpHand = helpHandObject.GetComponent<HelpHand>();
    helpHand.Init();
  
    text4 = cutsceneText.addTextInstance("Nobody knows who\nJaffa's father is.", 163, 195);
    text4.color = new Color(1f, 1f, 1f, 0f);
    text4.autoRefreshPositionOnScaling = false; 
    text4.alignMode = UITextAlignMode.Center;

    banner = GameObject.Find("Banner").transform; 

    text5 = cutsceneText.addTextInstance("House Storker refuses\nto acknowledge the Lambasters\nas rulers of Lefteros.", 79, 50);
    text5.color = new Color(1f, 1f, 1f, 0f);
    text5.autoRefreshPositionOnScaling = false; 
    text5.alignMode = UITextAlignMode.Center;

    text6 = cutsceneText.addTextInstance("Now the Lambasters\nare marching north,\ninvading the Middle Lands.", 96, 195);
    text6.color = new Color(1f, 1f, 1f, 0f);
    text6.autoRefreshPositionOnScaling = false; 
    text6.alignMode = UITextAlignMode.Center;

    // The cup fades in at once, and state 0 scales it after the first second.
    Run(new FadeToAnimation(cup, 0.5f, 1f));

    this.audioSource = GetComponent<AudioSource>();
    // Volume is read once here, so a change to effectsVolume during the cutscene does not affect
    // it.
    this.audioSource.volume = PlayerData.SharedInstance.effectsVolume;
  }

  protected override void TouchBegan(Vector2 touchPoint)
  {
    // Only the swipe step records a start point; in other states TouchEnded ignores these fields.
    if (state == 6) {
      spinStartPoint = touchPoint;
      spinStartDate = DateTime.Now;
    }
  }

  protected override void TouchMoved(Vector2 touchPoint) {
  }

  protected override void TouchEnded(Vector2 touchPoint)
  {
    if (state == 6) {
      Vector2 spinEndPoint = touchPoint;
      float dX = spinEndPoint.x - spinStartPoint.x;
      float dY = spinEndPoint.y - spinStartPoint.y;
      // A release within 30 units of the start on both axes counts as a tap and returns early, so
      // in state 6 a tap neither spins the wheel nor skips ahead, and the state stays at 6 until a
      // longer swipe.
      if (Mathf.Abs(dX) < 30 && Mathf.Abs(dY) < 30) {
        return;
      }
      StopAnimations(helpHand.transform);
      helpHand.Hide();
      Run(new UIFadeToAnimation(helpText, 0.2f, 0f));
      float swipeDistance;
      // The axis with the larger movement supplies the signed distance; for example dX = -120 and
      // dY = 40 give swipeDistance = -120.
      if (Mathf.Abs(dX) > Mathf.Abs(dY)) {
        swipeDistance = dX;
      } else {
        swipeDistance = dY;
      }
      // Swipe duration is clamped to between 0.5 and 5 seconds, so a very quick flick cannot
      // produce a huge speed. For example, 200 units in 0.25 s counts as 0.5 s, giving speed = 200
      // / 0.5 / 80 = 5 degrees per frame.
      float time = Mathf.Clamp((float)(DateTime.Now - spinStartDate).TotalSeconds, 0.5f, 5);
      float speed = (swipeDistance / time / 80);
      // The sign flips for a horizontal swipe that ends below the wheel's centre, or a vertical
      // swipe that ends to its right, so the spin direction depends on which side of the wheel was
      // dragged.
      if ((swipeDistance == dX && spinEndPoint.y < spinningWheel.transform.position.y) ||
          (swipeDistance == dY && spinEndPoint.x > spinningWheel.transform.position.x)) {
        speed = -speed;
      }
      spinningWheel.Spin(speed);
      chlamydeiKnight.SetAnimationState(Knight.AnimationState.SpinningWheel);
      // Moves to state 7, which waits for the wheel's speed to reach zero rather than on a timer.
      state++;
    } else {
      // Any other release forces the current wait to finish on the next Update. In state 7 this
      // has no effect, because that case checks only the wheel's speed and then resets the timer.
      timeElapsed = 10000;
      // If the player skips straight into the swipe step, any wheel animation still running is
      // stopped, and the wheel and its overlay are forced to full size and opaque white so the
      // wheel is ready to spin.
      if (state == 5) {
        StopAnimations(spinningWheel.transform);
        spinningWheel.transform.localScale = new Vector3(1, 1, 1);
        spinningWheel.GetComponent<SpriteRenderer>().color = Color.white;
        spinningWheel.transform.FindChild("Overlay").GetComponent<SpriteRenderer>().color = Color.white;
      }
    }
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
          Run(new ScaleAnimation(cup, 4f, 1f));
          state++;
          timeElapsed = 0;
        }
      break;
      case 1:
        if (timeElapsed > 4) {
          Run(new UIFadeToAnimation(text2, 0.5f, 1f));
          Run(new UITranslateByAnimation(text2, 4f, new Vector2(0, -40)));
          state++;
          timeElapsed = 0;
        }
      break;
      case 2:
        // Both intro captions fade out together with the cup. The queen's caption comes in as she
        // walks to (229, -250) over 4 s, and the block at the end of that sequence stops her walk.
        if (timeElapsed > 7.5f) {
          StopAnimations(cup);
          Run(new FadeToAnimation(cup, 0.5f, 0f));
          Run(new UIFadeToAnimation(text1, 0.5f, 0f));
          Run(new UIFadeToAnimation(text2, 0.5f, 0f));
          Run(new UIFadeToAnimation(text3, 0.5f, 1f));
          Run(new UITranslateByAnimation(text3, 4f, new Vector2(0, 40)));
          chlamydeiKnight.SetAnimationState(Knight.AnimationState.Walking);
          audioSource.PlayOneShot(stepsAudioClip);
          Run(new SequenceAnimation(chlamydeiKnight.transform, new TranslateToAnimation(chlamydeiKnight.transform, 4f, new Vector2(229, -250)),
                                                             new BlockAnimation(delegate() {
                                                                chlamydeiKnight.Stop(true, false);
                                                             })));
          state++;
          timeElapsed = 0;
        }
      break;
      case 3:
        if (timeElapsed > 6.5f) {
          // The wheel fades in and grows over 4 s. Only after that does the dialogue label fade
          // in, while the knight talks for 2 s.
          spinningWheel.FadeTo(1f);
          Run(new SequenceAnimation(spinningWheel.transform,
                                    new ScaleAnimation(spinningWheel.transform, 4f, 1f),
                                    new BlockAnimation(delegate() {
                                      Run(new UIFadeToAnimation(chlamydeiDialogueLabel, 0.5f, 1f));
                                      Run(new SequenceAnimation(chlamydeiKnight.transform,
                                                                new BlockAnimation(delegate() {
                                                                  chlamydeiKnight.Talk(1);
                                                                }),
                                                                new DelayAnimation(2),
                                                                new BlockAnimation(delegate() {
                                                                  chlamydeiKnight.StopTalking();
                                                                })));
                                    })));
          state++;
          timeElapsed = 0;
        }
      break;
      case 4:
        if (timeElapsed > 2.5f) {
          // Cuts off any walk or talk still running from states 2–3, stops the knight as the walk's
          // end does and snaps it to the walk's end point.
          chlamydeiKnight.StopTalking();
          StopAnimations(chlamydeiKnight.transform);
          chlamydeiKnight.Stop(true, false);
          chlamydeiKnight.transform.position = new Vector2(229, -250);
          Run(new UIFadeToAnimation(text3, 0.5f, 0f));
          state++;
          timeElapsed = 0;
        }
      break;
      case 5:
        if (timeElapsed > 3.5f) {
          Run(new UIFadeToAnimation(helpText, 0.5f, 1f));
          // The hint hand moves from (294, -60) down to (294, -250) over 1 s, is hidden, waits 2
          // s, and returns to its start while hidden. TouchEnded stops this sequence once a real
          // swipe arrives.
          helpHand.transform.position = new Vector2(294, -60);
          Run(new SequenceAnimation(helpHand.transform, true,
                                    new BlockAnimation(delegate() {
                                      helpHand.Show();
                                    }),
                                    new TranslateToAnimation(helpHand.transform, 1, new Vector2(294, -250)),
                                    new BlockAnimation(delegate() {
                                      helpHand.Hide();
                                    }),
                                    new DelayAnimation(2f),
                                    new TranslateToAnimation(helpHand.transform, 1, new Vector2(294, -60))));
          state++;
          timeElapsed = 0;
        }
      break;
      case 6:
      // Nothing happens on a timer here; this state is left only through a swipe in TouchEnded.
      break;
      case 7:
        // The wheel's Update snaps speed to exactly 0 once it drops to 0.2 or below, so this
        // equality check is eventually met.
        if (spinningWheel.speed == 0) {
          // Runs on the label: wait 1.5 s, fade the wheel out, fade the label out over 0.2 s, then
          // replace its text with the selected result. The new text is centred on the knight's x
          // and placed 60 units higher, the knight talks for 3 s, and the label fades back in.
          Run(new SequenceAnimation(chlamydeiDialogueLabel,
                                    new DelayAnimation(1.5f),
                                    new BlockAnimation(delegate() {
                                      spinningWheel.FadeTo(0f);
                                    }),
                                    new UIFadeToAnimation(chlamydeiDialogueLabel, 0.2f, 0f),
                                    new BlockAnimation(delegate() {
                                      chlamydeiDialogueLabel.text = spinningWheel.GetSelectedDescription();
                                      chlamydeiDialogueLabel.alignMode = UITextAlignMode.Center;
                                      chlamydeiDialogueLabel.position = new Vector2(chlamydeiKnight.transform.position.x,
                                                                                             chlamydeiDialogueLabel.position.y + 60);
                                      Run(new SequenceAnimation(chlamydeiKnight.transform,
                                                                new BlockAnimation(delegate() {
                                                                  chlamydeiKnight.Talk(1);
                                                                }),
                                                                new DelayAnimation(3),
                                                                new BlockAnimation(delegate() {
                                                                  chlamydeiKnight.StopTalking();
                                                                })));
                                    }),
                                    new UIFadeToAnimation(chlamydeiDialogueLabel, 0.2f, 1f)));
          state++;
          timeElapsed = 0;
        }
      break;
      case 8:
        // The result sequence takes about 1.9 s before the label returns, so the 5 s wait mostly
        // gives time to read it unless the player taps.
        if (timeElapsed > 5f) {
          chlamydeiKnight.StopTalking();
          // The result sequence may still be running if the player tapped, so it is stopped before
          // the label fades out, and the wheel fades out in case the sequence had not done so yet.
          StopAnimations(chlamydeiDialogueLabel);
          spinningWheel.FadeTo(0f);
          Run(new UIFadeToAnimation(chlamydeiDialogueLabel, 0.2f, 0f));
          // Undoes the mirroring from Start before the walk to x = -100 at her current height.
          chlamydeiKnight.transform.localScale = new Vector3(4, 4, 4);
          StopAnimations(chlamydeiKnight.transform);
          chlamydeiKnight.SetAnimationState(Knight.AnimationState.Walking);
          audioSource.PlayOneShot(stepsAudioClip);
          // The walk lasts 2 s, the same as state 9's threshold, so the next caption appears as
          // she leaves unless a tap skips the wait.
          Run(new TranslateToAnimation(chlamydeiKnight.transform, 2, new Vector2(-100, chlamydeiKnight.transform.position.y)));
          state++;
          timeElapsed = 0;
        }
      break;
      case 9:
        if (timeElapsed > 2f) {
          Run(new UIFadeToAnimation(text4, 0.5f, 1f));
          Run(new UITranslateByAnimation(text4, 4f, new Vector2(0, -40)));
          state++;
          timeElapsed = 0;
        }
      break;
      case 10:
        if (timeElapsed > 5f) {
          Run(new UIFadeToAnimation(text4, 0.5f, 0f));
          // The caption and banner come in together; the banner grows over 4 s while fading in
          // over 0.5 s.
          Run(new UIFadeToAnimation(text5, 0.5f, 1f));
          Run(new UITranslateByAnimation(text5, 4f, new Vector2(0, 40)));
          Run(new FadeToAnimation(banner, 0.5f, 1f));
          Run(new ScaleAnimation(banner, 4f, 1f));
          state++;
          timeElapsed = 0;
        }
      break;
      case 11:
        if (timeElapsed > 5f) {
          Run(new UIFadeToAnimation(text5, 0.5f, 0f));
          Run(new FadeToAnimation(banner, 0.5f, 0f));
          Run(new UIFadeToAnimation(text6, 0.5f, 1f));
          Run(new UITranslateByAnimation(text6, 4f, new Vector2(0, -40)));
          state++;
          timeElapsed = 0;
        }
      break;
      case 12:
        // After text6 has shown for 10.5 s, the world map is told not to zoom in, and the scene
        // loads only in the fade callback.
        if (timeElapsed > 10.5f) {
          WorldMapParameters.SharedInstance.zoomIn = false;
          SceneTransition.sharedInstance.FadeIn(delegate() {
            Application.LoadLevel("WorldMap");
          });
          // Advancing to 13, which has no case, makes sure the transition is requested only once.
          state++;
        }
      break;
    }
  }
}

/// <summary>
/// A wheel with eight 45-degree slots whose index matches the names and descriptions lists. Init
/// must run before FadeTo, Spin or GetSelectedDescription, because it fills the lists and finds the
/// overlay. Spin sets a speed in degrees per frame, which Update reduces every frame until it
/// reaches zero.
/// </summary>
public class Cutscene2SpinningWheel : AnimatedBehaviour
{
  private const float r = 84;

  private Transform overlaySprite;

  /// <summary>
  /// names and descriptions are parallel lists with eight entries each, one per slot, paired by
  /// index.
  /// </summary>
  private List<string> names;
  private List<string> descriptions;
  /// <summary>
  /// Public so the controller can poll it; zero means the wheel is at rest.
  /// </summary>
  public float speed;

  public override void Init()
  {
    base.Init();

    names = new List<string>();
    names.Add("Peter\nBaleful");
    names.Add(" Oberon\n\"Whitesnake\"");
    names.Add("Lance-A-Lot\nLambaster");
    names.Add("\"KidLover\"\nSackless");
    names.Add("\"Kidslayer\"\nLambaster");
    names.Add("Merlin\nTrent");
    names.Add("Meester\nPyseedy");
    names.Add("Uncle\nKevin");

    descriptions = new List<string>();
    descriptions.Add("I need a\nlittle finger.");
    descriptions.Add("Here I go again,\nbut not on my own.");
    descriptions.Add("My favourite cousin\nwith benefits.");
    descriptions.Add("Better put\nmy Strap-on.");
    descriptions.Add("Brotherly love.");
    descriptions.Add("It's past time I gave\nthe Queen's Guard a raise.");
    descriptions.Add("Old man,\nyoung desires.");
    descriptions.Add("I'm going\nto cry uncle.");

    // The overlay is a child found by name; Spin later detaches it.
    overlaySprite = transform.FindChild("Overlay");
  }

  public string GetSelectedDescription()
  {
    // The angle is truncated to an int before the integer division. For example, z = 100° gives
    // 100 / 45 = 2, the third entry. eulerAngles.z lies in [0, 360), so the index is 0–7.
    int index = (int)transform.localRotation.eulerAngles.z / 45;
    return names[index] + ".\n" + descriptions[index];
  }

  public void FadeTo(float opacity)
  {
    // The wheel and its overlay fade together over 0.5 s, so they stay matched even after the
    // overlay is detached.
    Run(new FadeToAnimation(transform, 0.5f, opacity));
    Run(new FadeToAnimation(overlaySprite, 0.5f, opacity));
  }

  public void Spin(float speed)
  {
    // With no parent, the overlay no longer follows the wheel's rotation, so it stays fixed while
    // the wheel turns beneath it.
    overlaySprite.parent = null;
    // The sign of speed sets the direction of rotation in Update.
    this.speed = speed;
  }

  protected override void Update()
  {
    base.Update();

    if (speed == 0) {
      return;
    }

    // Each frame rotates the wheel by speed degrees about Vector3.back and then divides speed by
    // 1.016. Starting from 5, speed falls to 0.2 or below after about 203 frames, then becomes
    // exactly 0.
    if (Mathf.Abs(speed) > 0.2f) {
      transform.Rotate(Vector3.back, speed);
      speed = speed / 1.016f;
    } else {
      // Snapping to exactly zero ends the rotation and lets the controller's state 7 check
      // succeed.
      speed = 0;
    }
  }
}
