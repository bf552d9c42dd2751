/*
 * Action that modifies a library manager object using a placeholder redirection and returns a
 * bool.
 */
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.Placeholder
{
	internal delegate bool GenericPlaceholderRedirectionModifyingAction(
		ILibManObject5 lmoToModify,
		IPlaceholderRedirection placeholderRedirection);
}
