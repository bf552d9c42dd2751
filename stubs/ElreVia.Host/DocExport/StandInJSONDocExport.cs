// Stand-in for the IDE's JSON documentation export (PELTELOR.ElreVia.DocExport): the project's
// objects with their names, types and guids, as the input of the documentation generator.
using System;
using System.Linq;
using System.Text;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.DocExport
{
    [TypeGuid("{9a4c2e71-5b8d-4f3a-a6e0-2d7c1b9f8e53}")]
    public class StandInJSONDocExport : IJSONDocExport
    {
        public string Export(int nProjectHandle, string stFolder, Formatting formatting)
        {
            IProject project = Engine.Instance.Projects.GetProjectByHandle(nProjectHandle)
                ?? throw new ArgumentException("There is no project " + nProjectHandle + ".");
            var om = (IObjectManager)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, false);
            string separator = formatting == Formatting.Indented ? Environment.NewLine : string.Empty;
            var objects = om.GetAllObjects(nProjectHandle).Select(g => om.GetMetaObjectStub(nProjectHandle, g))
                .Select(s => "{\"name\":" + Quote(s.Name) + ",\"type\":" + Quote(s.ObjectType?.FullName) + ",\"guid\":" + Quote(s.ObjectGuid.ToString()) + "}");
            return "{\"project\":" + Quote(System.IO.Path.GetFileNameWithoutExtension(project.Path)) + ",\"objects\":[" + separator
                + string.Join("," + separator, objects) + separator + "]}";
        }

        private static string Quote(string s)
        {
            if (s == null)
                return "null";
            var sb = new StringBuilder("\"");
            foreach (char c in s)
                sb.Append(c == '"' || c == '\\' ? "\\" + c : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString());
            return sb.Append('"').ToString();
        }
    }
}
