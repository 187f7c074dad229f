/*
 * Tweens only the alpha of the SpriteRenderer on the target transform over a duration. It starts
 * from the alpha read at Start and ends at a target opacity.
 */
using UnityEngine;

public class FadeToAnimation : ObjectAnimation<Transform>
{

    private float targetOpacity;
    private float originalOpacity;
    private float elapsedTime;
    private float duration;

    public FadeToAnimation(Transform transform, float duration, float targetOpacity) : base(transform)
    {
        this.duration = duration;
        this.targetOpacity = targetOpacity;
    }

    public override void Start()
    {
        elapsedTime = 0;
        originalOpacity = obj.GetComponent<SpriteRenderer>().color.a;
    }

    public override bool Update()
    {
        if (obj == null)
        {
            return false;
        }

        elapsedTime += Time.deltaTime;

        SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
        Color color = sprite.color;
        // Red, green and blue are reread each frame, so colour changes made elsewhere are kept.
        // Lerp clamps t, so alpha ends at targetOpacity.
        sprite.color = new Color(color.r, color.g, color.b, Mathf.Lerp(originalOpacity, targetOpacity, elapsedTime/duration));

        return elapsedTime <= duration;
    }
}
