/*
 * Moves a UIObject by a fixed offset over a duration. Start records its position, and each Update
 * lerps x and y toward the start plus the offset, keeping z.
 */
using UnityEngine;

public class UITranslateByAnimation : ObjectAnimation<UIObject>
{
	
	float elapsedTime;
	Vector2 originalPosition;
	Vector2 difference;
	float duration;
	
	public UITranslateByAnimation(UIObject obj, float duration, Vector2 difference) : base(obj)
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
		// Clamped interpolation ends exactly on the offset. For example, an offset of (0,40) over
		// 4 s has moved 10 units after 1 s.
		obj.position = new Vector3(Mathf.Lerp(originalPosition.x, originalPosition.x + difference.x, elapsedTime / duration),
			Mathf.Lerp(originalPosition.y, originalPosition.y + difference.y, elapsedTime / duration),
			obj.position.z);
		return elapsedTime <= duration;
	}
}
