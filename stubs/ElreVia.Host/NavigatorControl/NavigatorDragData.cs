// Stand-in for the IDE's data of objects dragged from the navigator (PELTELOR.ElreVia.NavigatorControl):
// stored with the binary archive writer under the clipboard format "NavigatorDragData".
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.NavigatorControl
{
    [TypeGuid("{b94d0e62-7a15-4c38-8e2f-d60c1a7b3f98}")]
    public class NavigatorDragData : GenericObject, INavigatorDragData
    {
        public const string DataFormat = "NavigatorDragData";

        [DefaultSerialization("SourceProjectHandle")]
        public int SourceProjectHandle { get; set; }

        [DefaultSerialization("SourceProcessHandle")]
        public int SourceProcessHandle { get; set; }

        [DefaultSerialization("ObjectGuids")]
        public Guid[] ObjectGuids { get; set; } = new Guid[0];
    }
}
