/*
 * Tweens a transform's local x and y scale over a duration, from their values at Start to target
 * values. The single-value constructor gives both axes the same target.
 */
using UnityEngine;

public class ScaleAnimation : ObjectAnimation<Transform>
{

    private float targetScaleX;
    private float targetScaleY;
    private Vector2 originalScale;
    private float elapsedTime;
    private float duration;

    public ScaleAnimation(Transform transform, float duration, float targetScale) : this(transform, duration, targetScale, targetScale)
    {
    }

    public ScaleAnimation(Transform transform, float duration, float targetScaleX, float targetScaleY) : base(transform)
    {
        this.duration = duration;
        this.targetScaleX = targetScaleX;
        this.targetScaleY = targetScaleY;
    }

    public override void Start()
    {
        elapsedTime = 0;
        originalScale = obj.localScale;
    }

    public override bool Update()
    {
        if (obj == null)
        {
            return false;
        }

        elapsedTime += Time.deltaTime;

        // The z scale is set to 1 every frame, whatever it was before. Lerp clamps t: scaling from
        // 1 to 2 over 0.5 s, x is 1.5 at 0.25 s.
        obj.localScale = new Vector3(Mathf.Lerp(originalScale.x, targetScaleX, elapsedTime/duration), Mathf.Lerp(originalScale.y, targetScaleY, elapsedTime/duration), 1);

        return elapsedTime <= duration;
    }

}
