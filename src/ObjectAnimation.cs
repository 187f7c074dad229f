/// <summary>
/// Typed base animation that stores its target as T in obj.
/// </summary>
public class ObjectAnimation<T> : GenericAnimation
{
    public T obj;

    public ObjectAnimation(T obj) : base(obj)
    {
        this.obj = obj;
    }

}
