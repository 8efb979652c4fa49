/// <summary> An object an Enabler can switch on and off. </summary>
public interface IEnableable
{
    bool IsEnabled { get; set; }
}
