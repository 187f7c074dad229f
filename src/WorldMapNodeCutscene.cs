/*
 * Map node for a cutscene. Init passes the cutscene to the base Init and keeps a typed reference,
 * and Show fades the node to full opacity and then starts the highlight blink.
 */
using UnityEngine;

public class WorldMapNodeCutscene : WorldMapNode
{
	public MapNodeCutscene cutscene;

    //===
    public void Init(MapNodeCutscene cutscene)
    {
        base.Init(cutscene);
        this.cutscene = cutscene;
    }

    public override void Show()
    {
        // Blink is a step of the sequence, so it starts only after the fade step has finished.
        Run(new SequenceAnimation(transform,
                                  new FadeToAnimation(transform, 1.0f, 1.0f),
                                  new BlockAnimation(
                                        delegate
                                        {
                                            Blink();
                                        }
                                    )
                                 ));
    }
}
