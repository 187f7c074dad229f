/*
 * Base behaviour for a world map node sprite. Init places it at the node's position, finds the
 * SelectedSprite child and makes it transparent, and, if a path image is named, spawns that sprite
 * hidden. The selection highlight is shown only by fading SelectedSprite: Blink runs a fade-in,
 * hold, fade-out, pause sequence, while Select and Deselect cut any running animation and fade it
 * quickly. Subclasses must call Init before anything else, since selectedSprite is first set
 * there, and they supply Show.
 */
using System;
using UnityEngine;

public abstract class WorldMapNode : AnimatedBehaviour
{
	public MapNode node;

	public Transform pathSprite;
	private Transform selectedSprite;

	/// <summary>
	/// Sets the alpha of this sprite and the highlight only; pathSprite keeps its own colour.
	/// </summary>
	public virtual void SetOpacity(float opacity)
    {
        GetComponent<SpriteRenderer>().color = new Color( 1.0f, 1.0f, 1.0f, opacity);
        selectedSprite.GetComponent<SpriteRenderer>().color = new Color( 1.0f, 1.0f, 1.0f, opacity);
    }

    //===
    protected void Init(MapNode node)
    {
        base.Init();
        this.node = node;

        // node.position is a Vector2, so every node is placed at z = 0.
        transform.position = node.position;

        // Requires a child named SelectedSprite, because every highlight method uses it.
        selectedSprite = transform.FindChild("SelectedSprite");
        selectedSprite.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        if (node.pathImageFileName != null)
        {
            // The resource name is the file name up to its first dot, so "path3.png" loads
            // "path3". The spawned sprite is not parented to this node.
            GameObject pathSpriteObject = (GameObject)GameObject.Instantiate(Resources.Load(node.pathImageFileName.Substring(0, node.pathImageFileName.IndexOf("."))), new Vector2(node.pathPosition.x, node.pathPosition.y), Quaternion.identity);
            pathSpriteObject.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            pathSprite = pathSpriteObject.transform;
        }
    }

    // animation
    public void Blink()
    {
        Run(new SequenceAnimation(selectedSprite, true,
                    new FadeToAnimation(selectedSprite, 0.6f, 1.0f),
                    new DelayAnimation(0.35f),
                    new FadeToAnimation(selectedSprite, 0.6f, 0.0f),
                    new DelayAnimation(0.2f)
                ));
    }

    public void Select()
    {
        // Stopping first keeps a running Blink sequence from competing with this quick fade.
        StopAnimations(selectedSprite);

        Run(new FadeToAnimation(selectedSprite, 0.1f, 1.0f));
    }

    public void Deselect()
    {
        StopAnimations(selectedSprite);

        Run(new FadeToAnimation(selectedSprite, 0.1f, 0.0f));
    }

    public void ShowPath()
    {

    }

    //===

    public abstract void Show();
}
