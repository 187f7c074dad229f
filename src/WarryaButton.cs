/*
 * Runs a button that slides down into view and then alternates between two states. During a 20 s
 * cooldown it shows a countdown; when available, a pulse sprite animates. Run moves the background
 * onto the TopUI layer and starts the first cooldown, and StartCooldown starts later ones. Setting
 * Selected lights the available sprite and stops the pulse, or hides the sprite and resumes the
 * pulse if the button is available. HideHoveredObjects fades the rally point target out after a
 * short delay.
 */
using UnityEngine;

public class WarryaButton : AnimatedBehaviour
{
    private const float COOLDOWN = 20f;

    public Transform rallyPointTarget;
    private Transform availableSprite;
    private Transform pulse1Sprite;
    private Transform pulse2Sprite;
    public UITextInstance countdownText;
    private float timeElapsed;
    private Vector3 originalPosition;
    public State state;

    public bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            selected = value;
            if (selected)
            {
                // Selecting stops pulse2's animation and shows the available sprite at full white.
                StopAnimations(pulse2Sprite);
                availableSprite.GetComponent<SpriteRenderer>().color = Color.white;
            }
            else
            {
                // The pulse resumes only when the button is Available, so deselecting during
                // cooldown leaves it still.
                if (state == State.Available)
                    Pulse(pulse2Sprite);
                availableSprite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            }
        }
    }
    private bool selected;

    public override void Init()
    {
        base.Init();

        availableSprite = transform.FindChild("ButtonAvailable");
        pulse1Sprite = transform.FindChild("ButtonPulse1");
        pulse2Sprite = transform.FindChild("ButtonPulse2");
        rallyPointTarget = transform.FindChild("RallyPointTarget");

        var uiText = new UIText(GameObject.Find("TopUI").transform.FindChild("UIToolkit").GetComponent<UIToolkit>(), "Info24", "Info24.png");
        // The countdown text starts hidden; StartCooldown, called from Run, makes it visible.
        countdownText = uiText.addTextInstance("" + COOLDOWN, 171, 65);
        countdownText.alignMode = UITextAlignMode.Center;
        countdownText.hidden = true;

        Run(new SequenceAnimation(new GenericAnimation[] { 
            new DelayAnimation(0.5f), 
            new TranslateByAnimation(transform, 0.5f, new Vector2(0, -64)) }));

        // Recorded before the delayed slide moves the button, so Appearing can measure how far it
        // has travelled.
        originalPosition = transform.position;
    }

    public void Run()
    {
        transform.FindChild("ButtonBackground").gameObject.layer = LayerMask.NameToLayer("TopUI");
        StartCooldown();
    }

    void Pulse(Transform sprite)
    {
        // Fades the sprite in over 0.8 s, holds 0.5 s, then fades it out over 0.8 s.
        Run(new SequenceAnimation(sprite, true, 
                                  new FadeToAnimation(sprite, 0.8f, 1),
                                  new DelayAnimation(0.5f),
                                  new FadeToAnimation(sprite, 0.8f, 0)));
    }

    public void StartCooldown()
    {
        state = State.Cooldown;
        countdownText.hidden = false;

        // Stops the pulse and sets both pulse sprites to alpha 0, so nothing looks available
        // during the cooldown.
        StopAnimations(pulse2Sprite);
        pulse1Sprite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        pulse2Sprite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        timeElapsed = 0;
    }

    public void HideHoveredObjects()
    {
        // Any earlier animation on the target is stopped first, so only the new delayed 0.2 s fade
        // runs.
        StopAnimations(rallyPointTarget);
        Run(new SequenceAnimation(rallyPointTarget, 
                                  new DelayAnimation(0.1f),
                                  new FadeToAnimation(rallyPointTarget, 0.2f, 0)));
    }

    protected override void Update()
    {
        base.Update();

        switch (state)
        {
            case State.Appearing:
                var delta = transform.position - originalPosition;
                countdownText.position = new Vector2(countdownText.position.x, 65 + delta.y);
                break;

            case State.Cooldown:
                timeElapsed += Time.deltaTime;
                var position = countdownText.position;
                // Shows the seconds left rounded up: 4.3 s elapsed gives (int)16.7 = 16, and the
                // final second shows 1.
                countdownText.text = ((int)(COOLDOWN - timeElapsed + 1)).ToString();
                countdownText.position = position;

                // After 20 s the button becomes Available, hides the countdown, fades pulse1 in
                // over 0.2 s and starts pulse2's animation.
                if (timeElapsed >= COOLDOWN && state == State.Cooldown)
                {
                    state = State.Available;
                    countdownText.hidden = true;
                    Run(new FadeToAnimation(pulse1Sprite, .2f, 1));
                    Pulse(pulse2Sprite);
                }
                break;
        }

    }

    public enum State
    {
        Appearing,
        Cooldown,
        Available
    }
}
