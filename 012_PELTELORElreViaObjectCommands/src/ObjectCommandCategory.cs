namespace PELTELOR.ElreVia.ObjectCommands {

    using System;

    using PELTELOR.ElreVia.Core.Commands;
    using PELTELOR.ElreVia.Core.Components;

    /// <summary>
    /// The menu category of the export and import commands.
    /// </summary>
    [TypeGuid("{5B0E2C71-8A43-4F19-B6D2-3C9E7A1F4D08}")]
    public class ObjectCommandCategory : ICommandCategory {

        public static readonly Guid Guid = new Guid("{5B0E2C71-8A43-4F19-B6D2-3C9E7A1F4D08}");

        public string Text => Strings.ObjectCommandCategory;

        public string Description => Strings.ObjectCommandCategory;
    }
}
