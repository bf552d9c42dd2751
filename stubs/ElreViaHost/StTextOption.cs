// --st PATH DECLFILE IMPLFILE: sets the ST declaration and implementation of the object at the
// dotted PATH (a POU of the stand-in) from two text files ("-" keeps a part as it is), as typing
// them into the stand-in text editor would. Runs after --add and before --run.
using System;
using System.IO;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.POUObject;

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
            if (!(mo.Object is POU pou))
            {
                Projects.ObjectManager.SetObject(mo, false);
                throw new ArgumentException(arguments[0] + " is no POU");
            }
            if (arguments[1] != "-")
                pou.Declaration = File.ReadAllText(arguments[1]);
            if (arguments[2] != "-")
                pou.ImplementationText = File.ReadAllText(arguments[2]);
            Projects.ObjectManager.SetObject(mo, true);
            Console.WriteLine("Set the text of " + arguments[0]);
        });
    }
}
