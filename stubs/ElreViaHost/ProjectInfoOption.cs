// --project-info NAME=VALUE (repeatable): sets a value of the project information of the primary
// project (the object at its fixed guid, added when missing), as the IDE's project information
// dialog does: Version as a version, true/false as a flag, anything else as text; e.g.
// --project-info Title=Util --project-info Version=1.0.0.0 --project-info Company=ACME.
using System;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ProjectInfoObject;

namespace PELTELOR.ElreVia.HostProgram
{
    public class ProjectInfoOption : HostOption
    {
        public override string Name => "--project-info";
        public override string Help => "--project-info NAME=VALUE";
        public override int ArgumentCount => 1;
        public override int Order => 322;

        public override int Run(string[] arguments) => Projects.Guarded(() =>
        {
            int eq = arguments[0].IndexOf('=');
            if (eq <= 0)
                throw new ArgumentException("--project-info needs NAME=VALUE, not '" + arguments[0] + "'.");
            string stName = arguments[0].Substring(0, eq), stValue = arguments[0].Substring(eq + 1);
            int nHandle = Projects.RequirePrimary().Handle;
            if (!Projects.ObjectManager.ExistsObject(nHandle, ProjectInformationObject.ObjectGuid))
                Projects.ObjectManager.AddObject(nHandle, Guid.Empty, ProjectInformationObject.ObjectGuid, new ProjectInformationObject(), "Project Information", -1);
            IMetaObject mo = Projects.ObjectManager.GetObjectToModify(nHandle, ProjectInformationObject.ObjectGuid);
            object value = stName == "Version" ? new VersionImpl(new Version(stValue)) : bool.TryParse(stValue, out bool bValue) ? bValue : (object)stValue;
            ((IProjectInfoObject)mo.Object).SetValue(stName, value);
            Projects.ObjectManager.SetObject(mo, true);
            Console.WriteLine("Project information " + stName + "=" + stValue);
        });
    }
}
