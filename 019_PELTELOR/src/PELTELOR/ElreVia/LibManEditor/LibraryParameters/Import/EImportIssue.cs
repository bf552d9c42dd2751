/*
 * Issues an import can report, from None through Exception.
 */
using System;

namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters.Import
{
    internal enum EImportIssue
    {
        None,
        EmptyFile,
        UnexpectedNumberOfColumns,
        ParameterlistNotFound,
        VariableNotFound,
        UnexpectedType,
        Exception
    }
}
