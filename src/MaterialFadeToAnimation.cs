/*
 * Fades a Material's alpha over a duration, from its value at Start to a target opacity, and keeps
 * its colour channels as they are each frame.
 */
using UnityEngine;

public class MaterialFadeToAnimation : ObjectAnimation<Material>
{

    private float targetOpacity;
    private float originalOpacity;
    private float elapsedTime;
    private float duration;

    public MaterialFadeToAnimation(Material material, float duration, float targetOpacity) : base(material)
    {
        this.duration = duration;
        this.targetOpacity = targetOpacity;
    }

    public override void Start()
    {
        elapsedTime = 0;
        originalOpacity = obj.color.a;
    }

    public override bool Update()
    {
        if (obj == null)
        {
            return false;
        }

        elapsedTime += Time.deltaTime;

        Color color = obj.color;
        // Only alpha is tweened, as in FadeToAnimation. Lerp clamps t, so the overshooting frame
        // lands on targetOpacity.
        obj.color = new Color(color.r, color.g, color.b, Mathf.Lerp(originalOpacity, targetOpacity, elapsedTime/duration));

        // Returns true through the frame where elapsedTime equals duration, so the animation ends
        // on the first frame after that.
        return elapsedTime <= duration;
    }
}
