/*
 * Places a button against the right edge for the current aspect ratio. After a delay (0.4 seconds
 * by default) it slides the button up 74 units, fades in its ButtonFinal child and resets the
 * touch bounds to a 64 by 64 box at the new position.
 */
using UnityEngine;

public class BottomRightButton : Button {
	private Transform buttonFinalSprite;
    
    public BottomRightButton() {
    }

    public override void Init(Touch onTouch) {
        Init(0.4f, onTouch);
    }
    
    public void Init(float delay, Touch onTouch) {
        base.Init(onTouch);
        
        // Visible width in game units; a screen narrower than Globals.WIDTH shifts the button left
        // by half the gap, and a wider one shifts it right.
        float scaledWidth = Globals.HEIGHT * Screen.width / Screen.height;
        float leftSpace = Globals.WIDTH - scaledWidth; 

        transform.position = new Vector3(transform.position.x - leftSpace/2, transform.position.y, transform.position.z);

        buttonFinalSprite = transform.FindChild("ButtonFinal");

        Run(new SequenceAnimation(new GenericAnimation[] {
        new DelayAnimation(delay),
        new TranslateByAnimation(transform, 0.7f, new Vector2(0, 74)),
        new BlockAnimation(delegate() {
        	Run(new FadeToAnimation(buttonFinalSprite, 1, 1));
        	bounds = new Bounds(transform.position, new Vector3(64, 64, 1));
		})
        }));
    }
}
