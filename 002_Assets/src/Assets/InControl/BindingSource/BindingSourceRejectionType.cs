/*
 * Reasons a binding source can be rejected; None is zero, so it is the default.
 */
namespace InControl
{
	public enum BindingSourceRejectionType
	{
		None,
		DuplicateBindingOnAction,
		DuplicateBindingOnActionSet
	}
}
