/*
 * Drives a hand sprite used as a pointer: it fades in and out, slides to given positions and can
 * play a nudge. All of these run animations on the HandSprite child found in Init, so Init must
 * run first.
 */
using UnityEngine;

public class HelpHand : AnimatedBehaviour {
    public Transform handSprite;
    
    public HelpHand() {
    }

    public override void Init() {
        base.Init();
        
        handSprite = transform.FindChild("HandSprite");
    }
    
    public Vector3 GetFingerPosition() {
        // Fingertip point relative to the sprite: 8 units left, 30 up, at depth 5.
        return (new Vector3(handSprite.transform.position.x - 8, handSprite.transform.position.y + 30, 5));
    }
    
    public void Show() {
        Run(new FadeToAnimation(handSprite.transform, 0.2f, 1));
    }
    
    public void Hide() {
        // Animations already running on the hand are stopped first, so a running Blink does not
        // fade it back in after this fade-out.
        StopAnimations(handSprite);
        Run(new FadeToAnimation(handSprite.transform, 0.2f, 0));
    }
    
    public void MoveTo(Vector2 position, float duration) {
        Run(new TranslateToAnimation(handSprite.transform, duration, position));
    }
    
    public void Blink() {
        // One pass lasts 7.3 seconds: a 3 s wait, a 0.5 s fade in, a 3-unit tap up and back in
        // 0.15 s each with 1 s between, a 0.5 s fade out and a 2 s wait.
        Run(new SequenceAnimation(
        handSprite.transform,
        true,
        
        new DelayAnimation(3.0f),
        new FadeToAnimation(handSprite.transform, 0.5f, 1),
        new TranslateByAnimation(handSprite.transform, 0.15f, new Vector2(0, 3)),
        new DelayAnimation(1.0f),
        new TranslateByAnimation(handSprite.transform, 0.15f, new Vector2(0, -3)),
        new FadeToAnimation(handSprite.transform, 0.5f, 0),
        new DelayAnimation(2.0f)
        ));
    }
}
