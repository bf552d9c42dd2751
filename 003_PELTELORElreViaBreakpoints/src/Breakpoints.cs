/*
 * Declares shared breakpoint types: a BPInfo struct that groups a project handle, an object guid,
 * a 64-bit position and a length; a MenuActionType enum with a no-action value and a go-to-source
 * value; and a delegate type for source library events that carries SourceLibraryEventArgs.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Session;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.STObject;
using PELTELOR.ElreVia.Compiler;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.Core.Errors;
using PELTELOR.ElreVia.Core.UI;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Projects;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.DeviceObject.Container;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.DeviceIdentification;

namespace PELTELOR.ElreVia.Breakpoints
{
    public struct BPInfo
    {
        public int nProjectHandle;
        public Guid objectGuid;
        public long nPosition;
        public int nLength;
    }

    public enum MenuActionType
    {
        None,
        GoToSourceCode
    }

    [ReleasedDelegateAttribute]
    public delegate void SourceLibraryEventHandler(object sender, SourceLibraryEventArgs e);
}
