/*
 * Moves a UIObject to an absolute x and y target over a duration. Start records the origin, and
 * each Update lerps toward the target, keeping z.
 */
using UnityEngine;

public class UITranslateToAnimation : ObjectAnimation<UIObject>
{
	
	float elapsedTime;
	Vector2 originalPosition;
	Vector2 targetPosition;
	float duration;
	
	public UITranslateToAnimation(UIObject obj, float duration, Vector2 targetPosition) : base(obj)
	{
		this.duration = duration;
		this.targetPosition = targetPosition;
	}
	
	public override void Start ()
	{
		elapsedTime = 0;
		originalPosition = obj.position;
	}
	
	public override bool Update ()
	{
		if (obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		// Lerp clamps t to 1, so the final frame lands exactly on the target. The method returns
		// false once the elapsed time exceeds the duration.
		obj.position = new Vector3(Mathf.Lerp(originalPosition.x, targetPosition.x, elapsedTime / duration),
			Mathf.Lerp(originalPosition.y, targetPosition.y, elapsedTime / duration),
			obj.position.z);
		return elapsedTime <= duration;
	}
}
