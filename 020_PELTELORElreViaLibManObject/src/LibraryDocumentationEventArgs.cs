namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// Arguments of the event raised when a library documentation was created.
	/// </summary>
	public class LibraryDocumentationEventArgs : EventArgs
	{
		public LibraryDocumentationEventArgs(DocumentationCreationStatus status, string stMessage)
		{
			Status = status;
			Message = stMessage;
		}

		public DocumentationCreationStatus Status { get; }

		public string Message { get; }
	}
}
