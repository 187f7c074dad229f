/*
 * Changes no object and reports that it is still running until its summed frame time passes the
 * duration.
 */
using UnityEngine;

public class DelayAnimation : ObjectAnimation<object>
{

    private float elapsedTime;
    
    private float duration;

    public DelayAnimation(float duration) : base(null)
    {
        this.duration = duration;
    }

    public override void Start()
    {
        elapsedTime = 0;
    }

    public override bool Update()
    {
        elapsedTime += Time.deltaTime;

        // With duration 0 it ends on the first update that has a nonzero frame time.
        return elapsedTime <= duration;
    }

}
