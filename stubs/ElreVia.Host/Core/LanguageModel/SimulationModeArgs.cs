// Stand-in for the IDE's event data of a change of the simulation mode (PELTELOR.ElreVia.Core.LanguageModel).
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public class SimulationModeArgs : EventArgs
    {
        public SimulationModeArgs(Guid plcLogicObjectGuid, bool bSimulation)
        {
            PlCLogicObjectGuid = plcLogicObjectGuid;
            Simulation = bSimulation;
        }

        public Guid PlCLogicObjectGuid { get; }
        public bool Simulation { get; }
    }

    public delegate void SimulationModeEventHandler(object sender, SimulationModeArgs e);
}
