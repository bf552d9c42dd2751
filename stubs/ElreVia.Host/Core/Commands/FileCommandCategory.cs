// Stand-in for the IDE's standard "File" menu category (PELTELOR.ElreVia.Core.Commands).
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Commands
{
    [TypeGuid("{3E8A1C52-7B64-4F09-9D2E-5A6C0B8F1D47}")]
    public class FileCommandCategory : ICommandCategory
    {
        public static Guid TypeGuid => new Guid("{3E8A1C52-7B64-4F09-9D2E-5A6C0B8F1D47}");

        public string Text => "File";

        public string Description => "File";
    }
}
