namespace PELTELOR.ElreVia.ObjectCommands {

    using System;

    /// <summary>
    /// What an export or import does with an error: log it to the message storage, show the
    /// summary through the message service, throw it on. Recovery, the default of an import, goes
    /// on after an error and lists it.
    /// </summary>
    [Flags]
    public enum ErrorHandling {
        None = 0,
        LogError = 1,
        MessageService = 2,
        Rethrow = 4,
        ShowErrorMessages = 8,
        Unrecoverable = 16,
        Recovery = ShowErrorMessages
    }
}
