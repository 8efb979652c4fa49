/*
 * Observable values that can follow another ObservableVar. BoundVar reads its binding's value when
 * one is set, otherwise its own stored value, and raises Changed whenever the binding does.
 * BoundCombineVar instead merges the bound and own values through Combine, and BoundBoolVarAnd
 * merges them with AND.
 */
using System;

public class BoundVar<T> : ObservableVar<T>
{
    protected ObservableVar<T> boundTo;
    protected EventHandler boundToChangedDelegate;

    public BoundVar(T val)
    : this(val, null)
    { }

    public BoundVar(T val, ObservableVar<T> binding)
    : base(val)
    {
        // The delegate is kept in a field so that the same instance can later be unsubscribed.
        boundToChangedDelegate = new EventHandler(boundToChanged);

        boundTo = binding;

        if (binding != null)
        {
            binding.Changed += boundToChangedDelegate;
        }
    }

    public ObservableVar<T> BoundTo
    {
        get { return boundTo; }
        set
        {
            if (boundTo != value)
            {
                // The old visible value is captured before rebinding, so Changed fires only if
                // switching bindings changes what Value returns.
                T oldVal = Value;

                if (boundTo != null)
                {
                    boundTo.Changed -= boundToChangedDelegate;
                }

                boundTo = value;

                if (boundTo != null)
                {
                    boundTo.Changed += boundToChangedDelegate;
                }

                if (!oldVal.Equals(Value))
                {
                    OnChanged();
                }
            }
        }
    }

    protected virtual void boundToChanged(object sender, EventArgs e)
    {
        // Every change of the binding is forwarded, without comparing values.
        OnChanged();
    }

    public override T Value
    {
        get
        {
            if (boundTo != null)
            {
                return boundTo.Value;
            }

            return val;
        }
        set
        {
            if (boundTo == null)
            {
                base.Value = value;
            }
            else
            {
                // While bound, writes are stored silently and show up only after the binding is
                // removed.
                val = value;
            }
        }
    }
}

public abstract class BoundCombineVar<T> : BoundVar<T>
{
    protected abstract T Combine(T ownVal);
    protected abstract T Combine(T boundVal, T ownVal);

    public BoundCombineVar(T val)
    : base(val)
    { }

    public BoundCombineVar(T val, ObservableVar<T> binding)
    : base(val, binding)
    { }

    public override T Value
    {
        get
        {
            if (boundTo == null)
            {
                return Combine(val);
            }
            else
            {
                return Combine(boundTo.Value, val);
            }
        }
        set
        {
            // Own value is always stored, but Changed fires only if the combined result differs;
            // example: with the binding false, setting own false over true leaves false and raises
            // nothing.
            T oldVal = Value;
            val = value;

            if (!oldVal.Equals(Value))
            {
                OnChanged();
            }
        }
    }
}

public class BoundBoolVarAnd : BoundCombineVar<bool>
{
    public BoundBoolVarAnd(bool val)
    : base(val)
    { }

    public BoundBoolVarAnd(bool val, ObservableVar<bool> binding)
    : base(val, binding)
    { }

    protected override bool Combine(bool ownVal)
    {
        return ownVal;
    }

    protected override bool Combine(bool boundVal, bool ownVal)
    {
        return boundVal && ownVal;
    }
}
