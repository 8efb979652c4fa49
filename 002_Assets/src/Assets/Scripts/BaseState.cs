/*
 * Abstract base for states tied to one machine type; the constructor stores the machine and
 * ignores its parameters argument.
 */
using fenrenix;

[DoNotSerializePublic()]
public abstract class BaseState<TMachine> : MachineState
	where TMachine : StateMachine
{
	[SerializeThis()]
	private TMachine machine;

	protected BaseState(TMachine machine, object[] parameters = null)
	{
		this.Machine = machine;
	}

	protected TMachine Machine
	{
		get
		{
			return machine;
		}
		private set
		{
			machine = value;
		}
	}
}
