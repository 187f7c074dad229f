/*
 * Full-screen cover used between scenes. On Start it registers as sharedInstance and fades clear
 * over 0.5 seconds; FadeIn fades back to opaque and then calls the given block, such as a level
 * load.
 */
using UnityEngine;

public class SceneTransition : AnimatedBehaviour {
    public static SceneTransition sharedInstance;
    
    public SceneTransition() {
    }

	private void Start() {
        base.Init();
        
        sharedInstance = this;
        
        Run(new FadeToAnimation(transform, 0.5f, 0));
	}
    
    public void FadeIn(BlockAnimation.Block onComplete) {
        Run(new SequenceAnimation(new GenericAnimation[] {
            new FadeToAnimation(transform, 0.5f, 1),
            new BlockAnimation(onComplete)
        }));
    }
}
