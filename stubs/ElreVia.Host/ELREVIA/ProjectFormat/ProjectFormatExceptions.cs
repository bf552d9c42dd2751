// Stand-in for the IDE's project format exceptions (ELREVIA.ProjectFormat).
using System;

namespace ELREVIA.ProjectFormat
{
    public class ProjectLoadException : Exception
    {
        public ProjectLoadException(string message) : base(message) { }
    }

    public class AuxiliaryFileException : Exception
    {
        public AuxiliaryFileException() : base("The auxiliary file does not exist.") { }
        public AuxiliaryFileException(Exception inner) : base(inner.Message, inner) { }
    }

    public class WrongEncryptionPasswordException : Exception
    {
        public WrongEncryptionPasswordException(string stStreamName)
            : base("The password for " + stStreamName + " is wrong.")
        {
            StreamName = stStreamName;
        }

        public string StreamName { get; }
    }

    public class ProjectIntegrityException : Exception
    {
        public ProjectIntegrityException(string stStreamName)
            : base("The project file " + stStreamName + " has been changed outside the program.") { }
    }
}
