/*
 * Exposes whether something has finished through a single read-only flag.
 */
namespace AISystem.Conditions.Misc
{
    public interface IFinishable
    {
        bool Finished { get; }
    }
} 
