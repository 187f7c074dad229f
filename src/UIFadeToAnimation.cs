/// <summary>
/// Fades a UIObject's alpha from its value at Start to a target over a duration, keeping RGB. Each
/// Update lerps with clamped t and returns true until the elapsed time exceeds the duration. It
/// returns false at once if the object is null.
/// </summary>
public class UIFadeToAnimation : ObjectAnimation<UIObject>
{

	float elapsedTime;
	float originalOpacity;
	float targetOpacity;
	float duration;

	public UIFadeToAnimation(UIObject obj, float duration, float targetOpacity) : base(obj)
	{
		this.duration = duration;
		this.targetOpacity = targetOpacity;
	}

	public override void Start ()
	{
		elapsedTime = 0;
		originalOpacity = obj.color.a;
	}

	public override bool Update ()
	{
		if (obj == null) {
			return false;
		}

		elapsedTime += UnityEngine.Time.deltaTime;
		UnityEngine.Color color = obj.color;
		obj.color = new UnityEngine.Color(color.r, color.g, color.b, UnityEngine.Mathf.Lerp(originalOpacity, targetOpacity, elapsedTime / duration));
		return elapsedTime <= duration;
	}
}
