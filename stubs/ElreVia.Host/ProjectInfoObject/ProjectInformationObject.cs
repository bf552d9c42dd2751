// Stand-in for the IDE's project information object: a stored table of named values (Title, Version, Company, ...). Not named ProjectInfoObject, which is the namespace that parts qualify IVersion with.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ProjectInfoObject
{
    [TypeGuid("{2b7f1e93-6c4a-4d8e-b215-9f3a0c7d6e58}")]
    [StorageVersion("3.3.0.0")]
    public class ProjectInformationObject : GenericObject2, IProjectInfoObject
    {
        /// <summary>The object guid under which every project holds its project information.</summary>
        public static readonly Guid ObjectGuid = new Guid("{11C0FC3A-9BCF-4dd8-AC38-EFB93363E521}");

        [DefaultSerialization("Values")]
        [StorageVersion("3.3.0.0")]
        private Dictionary<string, object> _values = new Dictionary<string, object>();

        public IMetaObject MetaObject { get; set; }

        public Guid Namespace => Guid.Empty;

        public IEmbeddedObject[] EmbeddedObjects => null;

        public IUniqueIdGenerator UniqueIdGenerator => null;

        public bool CanRename => false;

        public bool CheckName(string stName) => true;

        public string GetPositionText(long nPosition) => null;

        public bool AcceptsParentObject(IObject parentObject) => parentObject == null;

        public bool AcceptsChildObject(Type childObjectType) => false;

        public int CheckRelationships(IObject parentObject, IObject[] childObjects) => 0;

        public string GetContentString(ref long nPosition, ref int nLength, bool bWord = false) => string.Empty;

        public bool ContainsValue(string stName) => _values.ContainsKey(stName);

        public object GetValue(string stName) => _values.TryGetValue(stName, out object value) ? value : null;

        public void SetValue(string stName, object value) => _values[stName] = value;

        public void RemoveValue(string stName) => _values.Remove(stName);

        public string[] GetValueNames() => new List<string>(_values.Keys).ToArray();

        /// <summary>A value given as text (--set, the editor): Version as a version value, true or false
        /// as a flag, else the text.</summary>
        public static object ParseValue(string stName, string stText)
        {
            if (stName == "Version")
                return new VersionImpl(Version.Parse(stText.Trim()));
            return bool.TryParse(stText, out bool bFlag) ? bFlag : (object)stText;
        }
    }
}
