/// <summary>
/// Scales a UIObject from its localScale at Start to target x and y values over a duration. The
/// single-value constructor uses the same target for both axes. Each Update lerps with clamped t,
/// sets z scale to 1, and returns true until the elapsed time exceeds the duration. It returns
/// false immediately for a null object.
/// </summary>
public class UIScaleAnimation : ObjectAnimation<UIObject>
{

	float elapsedTime;
	UnityEngine.Vector2 originalScale;
	float targetScaleX;
	float targetScaleY;
	float duration;
	
	public UIScaleAnimation(UIObject obj, float duration, float targetScale) : this(obj, duration, targetScale, targetScale)
	{
	}

	public UIScaleAnimation(UIObject obj, float duration, float targetScaleX, float targetScaleY) : base(obj)
	{
		this.duration = duration;
		this.targetScaleX = targetScaleX;
		this.targetScaleY = targetScaleY;
	}

	public override void Start ()
	{
		elapsedTime = 0;
		originalScale = obj.localScale;
	}

	public override bool Update ()
	{
		if (obj == null) {
			return false;
		}

		elapsedTime += UnityEngine.Time.deltaTime;
		obj.localScale = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(originalScale.x, targetScaleX, elapsedTime / duration),
			UnityEngine.Mathf.Lerp(originalScale.y, targetScaleY, elapsedTime / duration), 1.0f);
		return elapsedTime <= duration;
	}
}
