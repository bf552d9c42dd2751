namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// Base class of the exceptions of the library manager.
	/// </summary>
	public abstract class LibManException : Exception
	{
		protected LibManException(ELibManExceptionReason eReason)
		{
			Reason = eReason;
		}

		protected LibManException(string stMessage, Exception innerException, ELibManExceptionReason eReason)
			: base(stMessage, innerException)
		{
			Reason = eReason;
		}

		/// <summary>
		/// The reason of the exception.
		/// </summary>
		public ELibManExceptionReason Reason { get; }
	}
}
