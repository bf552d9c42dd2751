// Stand-in for the IDE's project attributes (PELTELOR.ElreVia.Core): what a project is opened as.
using System;

namespace PELTELOR.ElreVia.Core
{
    public static class ProjectAttributes
    {
        public static readonly Guid Primary = new Guid("{5e2f0c11-7d43-4b0e-9a51-0b3e7c2d1a01}");
        public static readonly Guid Library = new Guid("{5e2f0c11-7d43-4b0e-9a51-0b3e7c2d1a02}");
        public static readonly Guid CompiledLibrary = new Guid("{5e2f0c11-7d43-4b0e-9a51-0b3e7c2d1a03}");
        public static readonly Guid ProvidesLanguageModel = new Guid("{5e2f0c11-7d43-4b0e-9a51-0b3e7c2d1a04}");
        public static readonly Guid ReadOnly = new Guid("{5e2f0c11-7d43-4b0e-9a51-0b3e7c2d1a05}");
    }
}
