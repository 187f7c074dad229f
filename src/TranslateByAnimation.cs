/*
 * Moves a Transform by a fixed offset over a duration. Start records the starting position. Each
 * Update then interpolates x and y toward the start plus the offset, keeping the current z.
 */
using UnityEngine;

public class TranslateByAnimation : ObjectAnimation<Transform>
{
	
	float elapsedTime;
	Vector2 originalPosition;
	Vector2 difference;
	float duration;
	
	public TranslateByAnimation(Transform transform, float duration, Vector2 difference) : base(transform)
	{
		this.duration = duration;
		this.difference = difference;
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
		obj.position = new Vector3(Mathf.Lerp(originalPosition.x, originalPosition.x + difference.x, elapsedTime / duration),
			Mathf.Lerp(originalPosition.y, originalPosition.y + difference.y, elapsedTime / duration),
		    obj.position.z);
		// Lerp clamps t to 1, so the last frame lands exactly on start plus offset. The method
		// returns false once the elapsed time exceeds the duration, or at once if the object is
		// null.
		return elapsedTime <= duration;
	}
}
