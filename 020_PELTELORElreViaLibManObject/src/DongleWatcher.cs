namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// Watches licence containers being plugged and unplugged; the stand-in has no containers, so
	/// nothing ever changes.
	/// </summary>
	internal class DongleWatcher
	{
		/// <summary>
		/// Raised when the set of licence containers changed.
		/// </summary>
		internal event EventHandler DonglesChanged
		{
			add { }
			remove { }
		}
	}
}
