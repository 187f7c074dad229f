/*
 * Plays child animations one after another, optionally looping. Update returns true while a child
 * is still running. After the last child ends, the sequence either stops or, if repeat is set,
 * starts over from the first child.
 */
using UnityEngine;

public class SequenceAnimation : ObjectAnimation<object>
{

    private GenericAnimation[] animations;
    private int index = 0;
    /// <summary>
    /// A value of -1 means loop without limit when repeat is set.
    /// </summary>
    private int totalRuns = -1;
    private int runs = 0;
    private bool repeat;

    public SequenceAnimation(params GenericAnimation[] animations) : this(null, false, -1, animations)
    {
    }

    public SequenceAnimation(object target, params GenericAnimation[] animations) : this(target, false, -1, animations)
    {
    }

    public SequenceAnimation(object target, bool repeat, params GenericAnimation[] animations) : this(target, repeat, -1, animations)
    {
    }
    
    public SequenceAnimation(object target, bool repeat, int totalRuns, params GenericAnimation[] animations) : base(target)
    {
        this.animations = animations;
        this.repeat = repeat;
        this.totalRuns = totalRuns;
    }

    public override void Start()
    {
        // Only the first child starts here. Each later child starts when the one before it
        // finishes. A restarted sequence plays again from its first child.
        index = 0;
        runs = 0;
        if(animations.Length > 0)
        {
            animations[0].Start();
        }
    }

    public override bool Update()
    {
        if(index == animations.Length)
        {
            if(repeat)
            {
                if(totalRuns != -1)
                {
                    runs++;
                    // runs counts completed passes, so a totalRuns of 3 plays the children three
                    // times before the sequence ends.
                    if(runs == totalRuns)
                    {
                        return false;
                    }
                }

                this.index = 0;
                animations[0].Start();
            }
            else
            {
                return false;
            }
        }

        // A child finishes and the next child starts in the same update, but the next child's
        // first Update runs only on the following frame.
        if(!animations[index].Update())
        {
            this.index++;
            if(index < animations.Length)
            {
                animations[index].Start();
            }
        }

        return true;
    }
}
