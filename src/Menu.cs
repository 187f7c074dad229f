/*
 * Fades a menu's children, its tracked UI labels and optionally the scene's OverallColorLayer in
 * or out together over 0.2 seconds, and can freeze game time while the menu shows. Init must run
 * before any other call because it creates the lists. FadeIn pauses time only after the menu's own
 * fade ends; FadeOut resumes time at once and ignores repeat calls until its fade ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu : AnimatedBehaviour {
    /// <summary>
    /// Children and labels listed here are skipped by FadeIn only; FadeOut does not consult these
    /// lists.
    /// </summary>
    protected List<Transform> fadeExclusions;
    protected List<UIObject> uiFadeExclusions;
    private List<UIObject> uiObjects;
    protected bool fadingOut;
    
    protected bool pauseTime;
    protected bool fadeInColorLayer;
    protected bool fadeOutColorLayer;
    
    public Menu() {
    }

    public void Init(bool pauseTime, bool fadeInColorLayer, bool fadeOutColorLayer) {
    	base.Init();
    	
    	this.pauseTime = pauseTime;
    	this.fadeInColorLayer = fadeInColorLayer;
    	this.fadeOutColorLayer = fadeOutColorLayer;
    	
        fadeExclusions = new List<Transform>();
        uiFadeExclusions = new List<UIObject>();
        uiObjects = new List<UIObject>();
    }
    
    public virtual void FadeIn() {
    	// The color layer dims to half alpha behind the menu rather than becoming opaque.
    	if (fadeInColorLayer) Run(new FadeToAnimation(GameObject.Find("OverallColorLayer").transform, 0.2f, 0.5f));
    
    	foreach (UIObject objectUI in uiObjects) {
            if (uiFadeExclusions.Contains(objectUI))
                continue;
            
            Run(new UIFadeToAnimation(objectUI, 0.2f, 1));
        }
    
        foreach (Transform child in transform) {
            if (fadeExclusions.Contains(child))
                continue;

            // A child with a SpriteRenderer gets a sprite fade and skips the GUIText check; other
            // children fade through their text material, and children with neither are left alone.
            SpriteRenderer childRenderer = child.GetComponent<SpriteRenderer>();
            if (childRenderer != null) {
                Run(new FadeToAnimation(child, 0.2f, 1));
                continue;
            }

            GUIText textRenderer = child.GetComponent<GUIText>();
            if (textRenderer != null) {
                Run(new MaterialFadeToAnimation(textRenderer.material, 0.2f, 1));
            }
        }
        
        Run(new SequenceAnimation(new GenericAnimation[] {
            new FadeToAnimation(transform, 0.2f, 1),
            
            new BlockAnimation(delegate() {
            	// Time.timeScale drops to 0 only after the 0.2-second menu fade, so the fade plays
            	// out before the game freezes.
            	if (pauseTime)
                	Time.timeScale = 0;
            })
        }));
    }
    
    public virtual void FadeOut() {
        if (fadingOut) {
            return;
        }
        
        fadingOut = true;
        
    	// Undoes the freeze FadeIn applied, before any fade-out starts.
    	if (pauseTime)
        	Time.timeScale = 1;
        
        if (fadeOutColorLayer) Run(new FadeToAnimation(GameObject.Find("OverallColorLayer").transform, 0.2f, 0));
        
        foreach (UIObject objectUI in uiObjects) {
            Run(new UIFadeToAnimation(objectUI, 0.2f, 0));
        }

        foreach (Transform child in transform) {
            SpriteRenderer childRenderer = child.GetComponent<SpriteRenderer>();
            if (childRenderer != null) {
                Run(new FadeToAnimation(child, 0.2f, 0));
                continue;
            }

            GUIText textRenderer = child.GetComponent<GUIText>();
            if (textRenderer != null) {
                Run(new MaterialFadeToAnimation(textRenderer.material, 0.2f, 0));
            }
        }
        
        Run(new SequenceAnimation(new GenericAnimation[] {
            new FadeToAnimation(transform, 0.2f, 0),
            
            new BlockAnimation(delegate() {
                // Clearing the guard here means a second FadeOut within 0.2 seconds is ignored,
                // while one after the fade ends runs again.
                fadingOut = false;
            })
        }));
    }
    
    // This function will create an Unity text object given the following text parameters.
    protected UITextInstance CreateLabel(Vector2 position, string fontName, string text, Color color, UITextAlignMode alignMode = UITextAlignMode.Left) {
    	// Each call builds a new UIText on the UIToolkit under MenuUI, using the atlas named
    	// fontName plus .png. The label goes into uiObjects so both fades include it.
    	UIText uiText = new UIText(GameObject.Find("MenuUI").transform.FindChild("UIToolkit").GetComponent<UIToolkit>(), fontName, fontName + ".png");
        UITextInstance instance = uiText.addTextInstance(text, position.x, position.y);
        instance.color = color;
        instance.alignMode = alignMode;
        instance.autoRefreshPositionOnScaling = false;
        
        uiObjects.Add(instance);
        
        return (instance);
    }
}
