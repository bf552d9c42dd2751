// Stand-in compiler: the declarations that objects generate for their application (the language
// model XML of e.g. a task configuration: its data types and global variable lists, such as
// __taskinfo_<task> of type _Implicit_Task_Info). Watches of such variables are typified from them
// when the application's own objects do not declare the name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.POUObject;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal static class StandInGeneratedDeclarations
    {
        private static readonly string[] s_declarations = { "data-type", "global-interface" };

        /// <summary>The expression typified in the generated declarations of the application, or null.</summary>
        internal static IExpression Typify(Guid guidApplication, string stExpression)
        {
            var objectManager = (IObjectManager)ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, true);
            IProject project = Engine.Instance.Projects.PrimaryProject;
            if (objectManager == null || project == null || guidApplication == Guid.Empty || !objectManager.ExistsObject(project.Handle, guidApplication))
                return null;
            var sources = new List<StandInSource>();
            foreach (Guid guid in objectManager.GetAllObjects(project.Handle))
            {
                IMetaObjectStub stub = objectManager.GetMetaObjectStub(project.Handle, guid);
                if (stub?.ObjectType == null || !typeof(ILanguageModelProvider).IsAssignableFrom(stub.ObjectType) || typeof(IPOUObject).IsAssignableFrom(stub.ObjectType)
                    || !IsBelow(objectManager, project.Handle, stub, guidApplication))
                    continue;
                string stXml;
                try { stXml = (objectManager.GetObjectToRead(project.Handle, guid).Object as ILanguageModelProvider)?.GetLanguageModel(); }
                catch (Exception) { continue; }
                if (string.IsNullOrEmpty(stXml))
                    continue;
                foreach (XElement element in XDocument.Parse(stXml).Descendants().Where(e => s_declarations.Contains(e.Name.LocalName)))
                {
                    string stInterface = (string)element.Element("interface");
                    if (!Guid.TryParse((string)element.Attribute("id"), out Guid id) || string.IsNullOrEmpty(stInterface))
                        continue;
                    sources.Add(new StandInSource { ProjectHandle = project.Handle, ObjectGuid = id, ParentGuid = guid, ApplicationGuid = guidApplication,
                        Name = (string)element.Attribute("name"), ObjectType = typeof(object), Declaration = stInterface });
                }
            }
            if (sources.Count == 0)
                return null;
            var context = new StandInContext(guidApplication, null, sources, 900000);
            StandInExpression expr = StandInExpression.Parse(stExpression);
            if (expr is IErrorExpression)
                return null;
            context.Resolve(expr, null);
            return expr;
        }

        private static bool IsBelow(IObjectManager objectManager, int nProjectHandle, IMetaObjectStub stub, Guid guidAncestor)
        {
            for (Guid guid = stub.ParentObjectGuid; guid != Guid.Empty; guid = objectManager.GetMetaObjectStub(nProjectHandle, guid).ParentObjectGuid)
            {
                if (guid == guidAncestor)
                    return true;
            }
            return false;
        }
    }
}
