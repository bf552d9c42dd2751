// Identity of ElreVia.dll as one plug-in of the IDE (the parts compiled together), read by the
// plug-in tools such as 016's assembly analyzer.
using PELTELOR.ElreVia.Core.Components;
using System.Reflection;

[assembly: AssemblyTitle("ElreVia parts")]
[assembly: PlugInGuid("{144E8DE6-8329-40E4-AEC6-A3B3F51BB5F3}")]
// GenerateAssemblyInfo is off, so the csproj's InternalsVisibleTo item is not emitted: say it here.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ElreVia.Tests")]
