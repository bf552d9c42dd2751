/*
 * Routes download messages to the message service by severity and raises the device-not-connected
 * error.
 */
using System;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineManager
{
	internal static class Helper
	{
		/// <summary>Reports a message of a download to the user, by its severity.</summary>
		internal static void AddDownloadMessage(string stMessage, Severity severity, Guid guidApplication)
		{
			// Fatal errors are shown as errors, and any other severity besides errors and warnings
			// becomes information. The application Guid is not used.
			if (severity == Severity.Error || severity == Severity.FatalError)
				APEnvironment.MessageService.Error(stMessage);
			else if (severity == Severity.Warning)
				APEnvironment.MessageService.Warning(stMessage);
			else
				APEnvironment.MessageService.Information(stMessage);
		}

		internal static void ThrowDeviceNotConnectedException()
		{
			throw new OnlineManagerException(Strings.DeviceNotConnected);
		}
	}
}
