// Stand-in for the UIToolkit text library: bitmap-font texts drawn by a UIToolkit object. Nothing
// is drawn here; each text keeps what it shows and where, and the live ones are listed so that a
// host can show them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIToolkit : MonoBehaviour
{
    /// <summary>The toolkit that texts made without one belong to: the scene's first.</summary>
    internal static UIToolkit Default
    {
        get
        {
            return Engine.Components<UIToolkit>().FirstOrDefault() ?? GameObject.Find("UIToolkit").GetComponent<UIToolkit>();
        }
    }
}

public enum UITextAlignMode
{
    Left,
    Center,
}

public class UIObject
{
    public Vector3 position;
    public Vector3 localScale = Vector3.one;
    public Color color = Color.white;
    public Transform parent;
}

public class UIText
{
    private readonly UIToolkit toolkit;
    public readonly string fontName;

    public UIText(UIToolkit manager, string fontName, string textureName)
    {
        this.toolkit = manager;
        this.fontName = fontName;
    }

    public UIText(string fontName, string textureName) : this(UIToolkit.Default, fontName, textureName)
    {
    }

    public UITextInstance addTextInstance(string text, float xPos, float yPos)
    {
        return addTextInstance(text, xPos, yPos, 1);
    }

    public UITextInstance addTextInstance(string text, float xPos, float yPos, int depth)
    {
        UITextInstance instance = new UITextInstance();
        instance.toolkit = toolkit;
        instance.text = text;
        // yPos counts down from the top of the screen; position has y negative downward, as the world.
        instance.position = new Vector3(xPos, -yPos, depth);
        UITextInstance.all.RemoveAll(t => t.toolkit == null);
        UITextInstance.all.Add(instance);
        return instance;
    }
}

public class UITextInstance : UIObject
{
    /// <summary>Every text made and not destroyed; those whose toolkit is gone are no longer shown, and are dropped when the next text is made.</summary>
    public static readonly List<UITextInstance> all = new List<UITextInstance>();

    internal UIToolkit toolkit;
    public string text;
    public UITextAlignMode alignMode;
    public bool autoRefreshPositionOnScaling = true;
    public bool hidden;

    public Vector3 scale { get { return localScale; } set { localScale = value; } }

    /// <summary>Shown while its toolkit lives, it is not hidden and not fully transparent.</summary>
    public bool visible { get { return toolkit != null && !hidden && color.a > 0f && text != ""; } }

    public void clear() { text = ""; }

    public void destroy() { all.Remove(this); }
}
