// --set PATH NAME=VALUE (repeatable): sets a property of the object at the dotted PATH through the
// object manager (GetObjectToModify, the property, SetObject), e.g. the interval of a task:
// --set Dev.Plc.App.TaskConfig.MainTask Interval=T#10ms. Values are converted to the property's
// type (text, number, true/false, enum member name). On the project information NAME is one of its
// values: --set "Project Information" Version=1.0.0.0 (a version, true/false, else text).
using System;
using System.ComponentModel;
using System.Reflection;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ProjectInfoObject;

namespace PELTELOR.ElreVia.HostProgram
{
    public class SetPropertyOption : HostOption
    {
        public override string Name => "--set";
        public override string Help => "--set PATH NAME=VALUE";
        public override int ArgumentCount => 2;
        public override int Order => 325;

        public override int Run(string[] arguments) => Projects.Guarded(() =>
        {
            int eq = arguments[1].IndexOf('=');
            if (eq <= 0)
                throw new ArgumentException("--set needs NAME=VALUE, not '" + arguments[1] + "'.");
            string stProperty = arguments[1].Substring(0, eq);
            string stValue = arguments[1].Substring(eq + 1);
            int nHandle = Projects.RequirePrimary().Handle;
            Guid guid = Projects.FindObject(nHandle, arguments[0]);
            IMetaObject mo = Projects.ObjectManager.GetObjectToModify(nHandle, guid);
            PropertyInfo property = mo.Object.GetType().GetProperty(stProperty, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (mo.Object is IProjectInfoObject info)
                info.SetValue(stProperty, ProjectInformationObject.ParseValue(stProperty, stValue));
            else if (property == null || !property.CanWrite)
                throw new ArgumentException("The object '" + arguments[0] + "' has no settable property '" + stProperty + "'.");
            else
                property.SetValue(mo.Object, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(stValue), null);
            Projects.ObjectManager.SetObject(mo, true);
            Console.WriteLine("Set " + arguments[0] + " " + (property?.Name ?? stProperty) + "=" + stValue);
        });
    }
}
