/*
 * Direction of a float comparison; Greater is zero, so it is the default.
 */
namespace AISystem
{
    public enum FloatComparer
    {
        Greater,
        Less
    }
} 
