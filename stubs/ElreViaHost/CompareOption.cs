// --compare FILE: compares the open (primary) project with the project in FILE, opened beside it
// for the compare and closed again (ProjectComparison: the registered object comparers and diff
// views); prints the objects that differ with the rows of their diff view, and those that only one
// project has. The main window has it as File > Compare with Project...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.HostProgram
{
    public class CompareOption : HostOption
    {
        public override string Name => "--compare";
        public override string Help => "--compare FILE";
        public override int ArgumentCount => 1;
        public override bool Batch => true;
        public override int Order => 450;

        public override int Run(string[] arguments) => Projects.Guarded(() =>
        {
            List<ProjectComparison.Item> items = Compare(Projects.RequirePrimary(), arguments[0]);
            foreach (ProjectComparison.Item item in items.Where(i => i.State != ProjectComparison.State.Equal))
            {
                Console.WriteLine(Mark(item.State) + " " + item.Path + " (" + item.ObjectType?.Name + ")");
                foreach (string stRow in ProjectComparison.Rows(item.Viewer))
                    Console.WriteLine("      " + stRow);
            }
            Console.WriteLine(items.Count(i => i.State != ProjectComparison.State.Equal) + " difference(s) between " + Projects.Primary.Path + " and " + Path.GetFullPath(arguments[0]));
        });

        /// <summary>Opens the other project read-only beside the primary one, compares, closes it.</summary>
        public static List<ProjectComparison.Item> Compare(IProject primary, string stOtherPath)
        {
            if (!File.Exists(stOtherPath))
                throw new FileNotFoundException("There is no project " + stOtherPath, stOtherPath);
            IProject other = Engine.Instance.Projects.OpenProject(stOtherPath, new[] { ProjectAttributes.ReadOnly });
            try
            {
                return ProjectComparison.Compare(primary.Handle, other.Handle, Path.GetFileName(primary.Path), Path.GetFileName(stOtherPath));
            }
            finally
            {
                other.Close();
            }
        }

        /// <summary>"&lt;&gt;" differs, "&lt;" only in the open project, "&gt;" only in the other one.</summary>
        public static string Mark(ProjectComparison.State state)
            => state == ProjectComparison.State.Differs ? "<>" : state == ProjectComparison.State.OnlyLeft ? "< " : state == ProjectComparison.State.OnlyRight ? " >" : "  ";
    }
}
