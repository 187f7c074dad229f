/*
 * Moves a Transform to an absolute x and y target over a duration. Start records the origin, and
 * each Update lerps from it toward the target, keeping z.
 */
using UnityEngine;

public class TranslateToAnimation : ObjectAnimation<Transform>
{
	
	float elapsedTime;
	Vector2 originalPosition;
	Vector2 targetPosition;
	float duration;
	
	public TranslateToAnimation(Transform transform, float duration, Vector2 targetPosition) : base(transform)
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
		// Start must run first, because originalPosition is read here. For example, with a
		// duration of 2 s and 0.5 s elapsed, the object is a quarter of the way to the target.
		obj.position = new Vector3(Mathf.Lerp(originalPosition.x, targetPosition.x, elapsedTime / duration),
			Mathf.Lerp(originalPosition.y, targetPosition.y, elapsedTime / duration),
		    obj.position.z);
		return elapsedTime <= duration;
	}
}
