// --st PATH DECLFILE IMPLFILE: sets the ST declaration and implementation of the object at the
// dotted PATH (a POU of the stand-in) from two text files ("-" keeps a part as it is), as typing
// them into the stand-in text editor would; an object with a declaration only (a variable list, a
// data type) takes DECLFILE; of an object with an embedded ST body and no declaration (an SFC
// transition: its condition) IMPLFILE the body. Runs after --add and before --run.
using System;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.VarDeclObject;
using PELTELOR.ElreVia.STObject;

namespace PELTELOR.ElreVia.HostProgram
{
    public class StTextOption : HostOption
    {
        public override string Name => "--st";

        public override int ArgumentCount => 3;

        public override string Help => "--st PATH DECLFILE IMPLFILE";

        public override int Order => 325;

        public override int Run(string[] arguments) => Projects.Guarded(() =>
        {
            int handle = Projects.RequirePrimary().Handle;
            Guid guid = Projects.FindObject(handle, arguments[0]);
            IMetaObject mo = Projects.ObjectManager.GetObjectToModify(handle, guid);
            var pou = mo.Object as POU;
            var declaration = mo.Object as ITextVarDeclObject;
            ISTImplementationObject body = pou == null && declaration == null ? mo.Object.EmbeddedObjects?.OfType<ISTImplementationObject>().FirstOrDefault() : null;
            if (pou == null && declaration == null && (body == null || arguments[1] != "-"))
            {
                Projects.ObjectManager.SetObject(mo, false);
                throw new ArgumentException(arguments[0] + (body == null ? " is no POU" : " has no declaration"));
            }
            if (arguments[1] != "-" && pou != null)
                pou.Declaration = File.ReadAllText(arguments[1]);
            else if (arguments[1] != "-" && declaration != null)
                declaration.TextDocument.Text = File.ReadAllText(arguments[1]);
            if (arguments[2] != "-" && (pou != null || body != null))
            {
                string stText = File.ReadAllText(arguments[2]);
                if (pou != null)
                    pou.ImplementationText = stText;
                else
                    body.TextDocument.Text = stText;
            }
            Projects.ObjectManager.SetObject(mo, true);
            Console.WriteLine("Set the text of " + arguments[0]);
        });
    }
}
