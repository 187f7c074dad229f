using UnityEngine;

/*
The Button class lets us define basic button behaviours.
The touches are determined using CheckTouch() which detects whether the player has touched within the given button bounds.
*/
public class Button : AnimatedBehaviour {
    public Bounds bounds;
    
    public delegate void Touch(Button button);
    private Touch onTouch;
    
    public bool pressed;
    private bool onePress;
    private float MARGIN = 5.0f;

    public Button() {
    }

    /// <summary>
    /// Without a SpriteRenderer the bounds are empty, centred at the origin with no size.
    /// </summary>
    protected Bounds CreateBounds() {
        if (GetComponent<SpriteRenderer>() == null) {
            return (new Bounds());
        }
        
        Bounds spriteBounds = GetComponent<SpriteRenderer>().sprite.bounds;
        return (new Bounds(transform.position, spriteBounds.size));
    }
    
    public virtual void Init(Touch onTouch) {
		Bounds bounds = CreateBounds();
		
        Init(bounds, true, onTouch);
    }
    
    public virtual void Init(Bounds bounds, Touch onTouch) {
    	Init(bounds, true, onTouch);
    }
    
    public virtual void Init(bool onePress, Touch onTouch) {
        Bounds bounds = CreateBounds();
        
        Init(bounds, onePress, onTouch);
    }

    public virtual void Init(Bounds bounds, bool onePress, Touch onTouch) {
    	base.Init();
    
        this.bounds = bounds;

        this.onePress = onePress;
        this.onTouch = onTouch;
    }
    
    // This function checks whether the given vector lies within the boundaries of our button bounds.
    private void CheckTouch(Vector2 touchPoint) {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null) {
            // Fully transparent buttons ignore touches, which stops hidden menu buttons from
            // firing.
            if (spriteRenderer.color.a == 0) {
                return;
            }
        }

        // Accepts touches up to 5 units outside the bounds on every side.
        if (touchPoint.x >= bounds.min.x - MARGIN && touchPoint.x <= bounds.max.x + MARGIN) {
            if (touchPoint.y >= bounds.min.y - MARGIN && touchPoint.y <= bounds.max.y + MARGIN) {
                if (onTouch != null) {
                	// Set only when a handler exists; with onePress this stops all further checks
                	// until pressed is cleared from outside.
                	pressed = true;

                    // Notify any delegate subscribed to this button that it has been touched.
                    onTouch(this);
                }
            }
        }
    }
    
    protected override void Update() {
        // If the player has lifted a finger from the screen then run the CheckTouch() function on the 
        // point that they have touched.
        
        base.Update();
        
        if (onePress && pressed) {
        	return;
        }
        
        // Only the first touch is read, and only when it lifts, so a press fires on release within
        // the bounds.
        if (Input.touchCount > 0) {
            UnityEngine.Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Ended) {
                CheckTouch(Globals.ConvertInputToScreen(touch.position));
            }
        }
    }
}
