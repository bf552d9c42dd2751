// Stand-in for the IDE's rename of a POU: as in the IDE, the declaration header of a renamed POU
// object names it by its new name (PROGRAM Old -> PROGRAM New), so the compiler finds it by that
// name; a header that names something else is left alone.
using System;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.POUObject
{
    [TypeGuid("{a7c41e29-5d08-4b63-9f2e-81d6c3b0e574}"), SystemInterface("PELTELOR.ElreVia.POUObject.POURenameFollower")]
    public class POURenameFollower : ISystemInstanceRequiresInitialization
    {
        private static readonly Regex s_header = new Regex(
            @"^(\s*(?:\{[^}]*\}\s*)*(?:PROGRAM|FUNCTION_BLOCK|FUNCTION|INTERFACE)\s+(?:(?:ABSTRACT|FINAL|PUBLIC|INTERNAL)\s+)*)([A-Za-z_][A-Za-z0-9_]*)", RegexOptions.IgnoreCase);

        private IObjectManager _objectManager;

        public void OnAllSystemInstancesAvailable()
        {
            _objectManager = (IObjectManager)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, true);
            if (_objectManager != null)
                _objectManager.ObjectRenamed += OnObjectRenamed;
        }

        private void OnObjectRenamed(object sender, ObjectRenamedEventArgs e)
        {
            IMetaObjectStub stub = _objectManager.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);
            if (stub == null || !typeof(POU).IsAssignableFrom(stub.ObjectType))
                return;
            POU pou = _objectManager.GetObjectToRead(e.ProjectHandle, e.ObjectGuid).Object as POU;
            Match m = pou == null ? Match.Empty : s_header.Match(pou.Declaration);
            if (!m.Success || !string.Equals(m.Groups[2].Value, e.OldName, StringComparison.OrdinalIgnoreCase))
                return;
            IMetaObject mo = _objectManager.GetObjectToModify(e.ProjectHandle, e.ObjectGuid);
            POU changed = (POU)mo.Object;
            changed.Declaration = m.Groups[1].Value + stub.Name + changed.Declaration.Substring(m.Length);
            _objectManager.SetObject(mo, true);
        }
    }
}
