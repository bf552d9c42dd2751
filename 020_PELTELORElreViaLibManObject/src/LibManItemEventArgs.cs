namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	public delegate void LibManItemEventHandler(object sender, LibManItemEventArgs e);

	/// <summary>
	/// Arguments of the events about an item of a library manager.
	/// </summary>
	public class LibManItemEventArgs : EventArgs
	{
		public LibManItemEventArgs(ILibManItem item)
		{
			Item = item;
		}

		public ILibManItem Item { get; }
	}
}
