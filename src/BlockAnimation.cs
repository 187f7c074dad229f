/*
 * Calls its delegate on its first update and then reports that it has finished.
 */
using UnityEngine;

public class BlockAnimation : ObjectAnimation<object>
{
    public delegate void Block();

    private Block block;

    public BlockAnimation(Block block) : base(null)
    {
        this.block = block;
    }

    public override bool Update()
    {
        block();
        return false;
    }
}
