/*
 * Base for touch-driven behaviours. Each frame it reads only the first touch and converts it with
 * Globals.ConvertInputToScreen. Then it calls one of three abstract handlers by phase, so
 * Stationary and Canceled touches are dropped.
 */
using UnityEngine;

public abstract class InputController : AnimatedBehaviour
{
	public override void Init()
	{
		base.Init();
	}

	protected override void Update()
	{
		base.Update();

		// touch input
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			Vector2 touchPoint = Globals.ConvertInputToScreen(touch.position);
			switch (touch.phase)
			{
			case TouchPhase.Began:
				TouchBegan(touchPoint);
				break;
			case TouchPhase.Moved:
				TouchMoved(touchPoint);
				break;
			case TouchPhase.Ended:
				TouchEnded(touchPoint);
				break;
			}
		}
	}

	protected abstract void TouchBegan(Vector2 touchPoint);

	protected abstract void TouchMoved(Vector2 touchPoint);

	protected abstract void TouchEnded(Vector2 touchPoint);
}
