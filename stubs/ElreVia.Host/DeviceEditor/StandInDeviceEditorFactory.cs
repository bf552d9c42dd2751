// Stand-in for the IDE's device editor factory (PELTELOR.ElreVia.DeviceEditor): device objects open
// in the stand-in device editor, a tab page per registered device editor page (see StandInDeviceEditorView).
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceEditor
{
    [TypeGuid("{5d2a8c41-7e3b-4f96-b1d0-6a9e4c2f8b17}")]
    public class StandInDeviceEditorFactory : IEditorViewFactory
    {
        public string Name => "Device editor";

        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
            => objectType != null && typeof(IDeviceObject).IsAssignableFrom(objectType);

        public IEditorView Create(int nProjectHandle, Guid objectGuid) => new StandInDeviceEditorView(nProjectHandle, objectGuid);
    }
}
