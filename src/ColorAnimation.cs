/*
 * Tweens a SpriteRenderer's colour over a duration, advancing by frame time. It starts from the
 * colour captured at Start and ends at a target colour.
 */
using UnityEngine;

public class ColorAnimation : ObjectAnimation<Transform>
{

    private Color targetColor;
    private Color originalColor;
    private float elapsedTime;
    private float duration;

    public ColorAnimation(Transform transform, float duration, Color targetColor) : base(transform)
    {
        this.duration = duration;
        this.targetColor = targetColor;
    }

    public override void Start()
    {
        elapsedTime = 0;
        originalColor = obj.GetComponent<SpriteRenderer>().color;
    }

    public override bool Update()
    {
        if (obj == null)
        {
            return false;
        }

        elapsedTime += Time.deltaTime;

        SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
        // Mathf.Lerp clamps t to 0..1, so the frame where elapsedTime passes duration sets exactly
        // targetColor. For example, with duration 2, t is 0.25 after 0.5 s.
        float lerpT = elapsedTime/duration;
        sprite.color = new Color(Mathf.Lerp(originalColor.r, targetColor.r, lerpT), Mathf.Lerp(originalColor.g, targetColor.g, lerpT), Mathf.Lerp(originalColor.b, targetColor.b, lerpT), Mathf.Lerp(originalColor.a, targetColor.a, lerpT));

        return elapsedTime <= duration;
    }
    
}
