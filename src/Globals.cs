/*
 * Maps raw screen input into a 568x320 design space.
 */
using UnityEngine;

public class Globals
{
	public const int WIDTH = 568;
	public const int HEIGHT = 320;

	public static Vector2 ConvertInputToScreen(Vector2 inputPosition)
	{
		float ratio = HEIGHT * Screen.width / Screen.height;
		float difference = WIDTH - ratio;
		float xPosition = inputPosition.x * WIDTH / Screen.width;
		// On a 960x640 screen, ratio is 480 and difference is 88, so x runs from 44 to 524 and y
		// from -320 (bottom) to 0 (top).
		return new Vector2(xPosition - (xPosition * difference / WIDTH - difference / 2), (inputPosition.y - Screen.height) * HEIGHT / Screen.height);
	}
}
