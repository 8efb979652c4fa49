/*
 * Wraps a value and raises Changed whenever Value is assigned something unequal to the current
 * value.
 */
using System;

[DoNotSerializePublic]
public class ObservableVar<T>
{
    [SerializeThis]
    protected T val;

    public ObservableVar()
    {
        this.val = default(T);
    }
    public ObservableVar(T val)
    {
        this.val = val;
    }

    public event EventHandler Changed;

    virtual public T Value
    {
        get { return val; }
        set 
        {
            // Uses object.Equals, so assigning an equal value, or null over null, raises nothing.
            if (!Equals(val, value))
            {
                val = value;
                OnChanged();
            }
        }
    }

    protected void OnChanged()
    {
        if (Changed != null)
            Changed(this, EventArgs.Empty);
    }
}
