/// <summary>
/// Base animation holding a target. Its default Update returns true, so it never ends.
/// </summary>
public class GenericAnimation
{

    public object target;

    public GenericAnimation(object target)
    {
        this.target = target;
    }

    public virtual void Start()
    {
    }

    public virtual bool Update()
    {
        return true;
    }

}
