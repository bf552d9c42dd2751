// Stand-in host program: an option of its command line. Each issue adds its options as classes
// of their own; the program finds them by reflection.
using System;

namespace PELTELOR.ElreVia.HostProgram
{
    public abstract class HostOption
    {
        /// <summary>The option as written, e.g. "--project".</summary>
        public abstract string Name { get; }

        /// <summary>How many arguments follow it.</summary>
        public virtual int ArgumentCount => 0;

        /// <summary>Options run in this order (lower first), after all are read.</summary>
        public virtual int Order => 100;

        public virtual string Help => Name;

        /// <summary>True for an option that does its work and ends the program without a window.</summary>
        public virtual bool Batch => false;

        /// <summary>Runs the option; a non-zero result ends the program with it.</summary>
        public abstract int Run(string[] arguments);
    }
}
