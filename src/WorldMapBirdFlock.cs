/*
 * Plays a single flight of three bird sprites across the view from one of four corners, with a
 * sound half a second after the flight starts. Init must run before Fly, because Fly uses the
 * child sprites and the audio source that Init looks up.
 */
using UnityEngine;

public class WorldMapBirdFlock : AnimatedBehaviour {
	
	private Transform topSprite;
	private Transform middleSprite;
	private Transform bottomSprite;

	private AudioSource audioSource;

	public enum Start { TopLeft, TopRight, BottomRight, BottomLeft };
	
	public override void Init () {
		base.Init();

		topSprite = transform.FindChild("Top");
		middleSprite = transform.FindChild("Middle");
		bottomSprite = transform.FindChild("Bottom");

        audioSource = GetComponent<AudioSource>();
        audioSource.volume = PlayerData.SharedInstance.effectsVolume;
	}
	
	public void Fly(Start start) {

		// Stopping the running animations lets a new Fly call restart the flight cleanly.
		StopAllAnimations();

		float dirx, diry;
		float startx, starty;
		float endx, endy;

        // Start and end points are multiples of Globals.WIDTH and Globals.HEIGHT. Any value not
        // matched by a case, including BottomLeft, takes the default branch.
        switch (start) {
            case Start.TopLeft:
                dirx = 1;
                diry = 1;
                startx = -1.3f;
                starty = 5.5f;
                endx = 2;
                endy = -3.5f;
                break;
            case Start.TopRight:
                dirx = -1;
                diry = 1;
                startx = 3.6f;
                starty = 5.5f;
                endx = -2;
                endy = -3.5f;
                break;
            case Start.BottomRight:
                dirx = -1;
                diry = -1;
                startx = 3.5f;
                starty = -5.5f;
                endx = -2;
                endy = 5;
                break;
            default:
                dirx = 1;
                diry = -1;
                startx = -3.5f;
                starty = -5.5f;
                endx = 3.6f;
                endy = 5;
                break;
        }

        // The x scale mirrors the sprites horizontally and the y scale flips them vertically, so
        // they face the direction of travel.
        topSprite.localScale = bottomSprite.localScale = middleSprite.localScale = new Vector3(dirx, -diry, 1);
        
        // All three sprites start at the same point, with the y multiplier negated.
        bottomSprite.position = middleSprite.position = topSprite.position = new Vector2(Globals.WIDTH * startx, -Globals.HEIGHT * starty);

		topSprite.GetComponent<SpriteRenderer>().color = Color.white;
		middleSprite.GetComponent<SpriteRenderer>().color = Color.white;
		bottomSprite.GetComponent<SpriteRenderer>().color = Color.white;
        
        Vector2 endPosition = new Vector2(Globals.WIDTH * endx, -Globals.HEIGHT * endy);


        Run(new SequenceAnimation(new DelayAnimation(0.5f), new BlockAnimation(delegate {
            audioSource.Play();
        })));

        Run(new TranslateToAnimation(topSprite, 2.5f, endPosition));
        Run(new TranslateToAnimation(middleSprite, 2.5f, endPosition));
        // The bottom sprite takes 2 seconds instead of 2.5, so it pulls ahead of the other two and
        // the flock spreads out.
        Run(new TranslateToAnimation(bottomSprite, 2f, endPosition));
    }
}
