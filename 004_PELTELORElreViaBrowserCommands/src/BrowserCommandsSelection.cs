namespace PELTELOR.ElreVia.BrowserCommands
{
    using PELTELOR.ElreVia.Core.LanguageModel;
    using System;

    /// <summary>
    /// The selection of a browse command target with the path it has online.
    /// </summary>
    public class BrowserCommandsSelection
    {
        public string Expression { get; set; }

        public Guid ObjectGuid { get; set; }

        public IPreCompileContext PreCompileContext { get; set; }

        public string InstancePath { get; set; }

        public EInstancePathDescription InstancePathDescription { get; set; }
    }
}
