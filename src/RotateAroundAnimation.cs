/*
 * Rotates a transform about a point, around the z axis, by a total angle over a duration, in steps
 * sized by frame time.
 */
using UnityEngine;

public class RotateAroundAnimation : ObjectAnimation<Transform>
{

    private Vector3 point;
    private float targetAngle;
    private float originalAngle;
    private float elapsedTime;
    private float duration;

    public RotateAroundAnimation(Transform transform, float duration, Vector3 point, float targetAngle) : base(transform)
    {
        this.duration = duration;
        this.point = point;
        this.targetAngle = targetAngle;
    }

    public override void Start()
    {
        elapsedTime = 0;
        originalAngle = obj.eulerAngles.z;
    }

    public override bool Update()
    {
        if (obj == null)
        {
            return false;
        }

        elapsedTime += Time.deltaTime;

        obj.RotateAround(point, Vector3.forward, targetAngle*Time.deltaTime/duration);

        if (elapsedTime > duration)
        {
            // The frame steps overshoot on the last frame. This rotates back by the gap between
            // the current z angle and the start angle plus targetAngle, so the rotation ends
            // exactly there.
            obj.RotateAround(point, Vector3.forward, -Mathf.DeltaAngle(originalAngle + targetAngle, obj.eulerAngles.z));
            return false;
        }

        return true;
    }

}
