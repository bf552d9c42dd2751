// Stand-in for the IDE's checker of task settings (PELTELOR.ElreVia.TaskConfig), which a task
// configuration hands out to the task editors.
using System;

namespace PELTELOR.ElreVia.TaskConfig
{
    public interface ITaskChecker
    {
        bool CheckTaskName(string stName);
        bool CheckPOUName(string stName);
        bool CheckPriority(string stPriority, int nMin, int nMax);
        bool CheckEvent(string stEvent);
        bool CheckInterval(string stInterval, string stIntervalUnit);
        bool CheckSensitivity(string stSensitivity);
    }

    public interface ITaskChecker2 : ITaskChecker
    {
        bool CheckInterval(string stInterval, string stIntervalUnit, uint uiMinInterval, uint uiMaxInterval, uint uiModuloInterval);
        bool HasKnownInterval(ITaskObject to);
    }

    public interface ITaskChecker3 : ITaskChecker2
    {
        bool ScanDurationUs(string st, out uint uiDuration);
        bool CheckSystemTick(string stInterval, string stIntervalUnit, uint uiSystemTickUs);
    }

    public interface ITaskChecker4 : ITaskChecker3
    {
        bool EvaluateTaskInterval(ITaskObject to, out TimeSpan tsInterval, out string stError);
    }

    public interface ITaskChecker5 : ITaskChecker4
    {
        bool CheckTaskName(string stName, out string stMessage);
    }

    public interface ITaskChecker6 : ITaskChecker5
    {
        bool CheckInterval(string stInterval, string stIntervalUnit, uint uiMinInterval, uint uiMaxInterval, uint uiModuloInterval, out ulong ulInterval);
    }
}
