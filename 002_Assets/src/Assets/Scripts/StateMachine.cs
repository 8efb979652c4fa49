/*
 * Empty abstract GameBaseBehaviour subclass used as BaseState's machine type constraint.
 */
namespace fenrenix
{
	public abstract class StateMachine : GameBaseBehaviour
	{
		protected StateMachine()
		{
		}
	}
}
