// Stand-in for the IDE's online application (PELTELOR.ElreVia.Core.Online): one application on its
// device, with login, download and execution control; declaration only (part 024's
// OnlineApplication serves it).
using System;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IOnlineApplication
    {
        Guid ApplicationGuid { get; }
        Guid CodeId { get; }
        Guid DataId { get; }
        bool IsLoggedIn { get; }
        ApplicationState ApplicationState { get; }
        OperatingState OperatingState { get; }
        IOnlineDevice OnlineDevice { get; }
        ICallStackEntry[] CallStack { get; }
        /// <summary>The code address the application halts at, or null when it does not halt.</summary>
        IDataLocation CurrentPosition { get; }
        /// <summary>Continues at the breakpoint position of the POU instead of the current one.</summary>
        void SetNextStatement(IBreakpoint breakpoint, ICompiledPOU compiledPOU);

        /// <summary>Logs in; where the device has no or other code, asks whether to download or
        /// change it online.</summary>
        void Login();
        void Logout();
        void Download(bool bOnlineChange);
        void CreateBootProject(string stFileName);
        void Start();
        void Stop();
        void SingleCycle();
        void Reset(ResetOption option);

        event BeforeApplicationLoginEventHandler BeforeApplicationLogin;
        event AfterApplicationLoginEventHandler AfterApplicationLogin;
        event BeforeApplicationLogoutEventHandler BeforeApplicationLogout;
        event AfterApplicationLogoutEventHandler AfterApplicationLogout;
        event ApplicationStateChangedEventHandler ApplicationStateChanged;
        event OperatingStateChangedEventHandler OperatingStateChanged;
        event CurrentPositionChangedEventHandler CurrentPositionChanged;
        event BeforeApplicationDownloadEventHandler BeforeApplicationDownload;
        event DuringApplicationDownloadEventHandler DuringApplicationDownload;
        event AfterApplicationDownloadEventHandler AfterApplicationDownload;
        event AfterApplicationDownload2EventHandler AfterApplicationDownload2;
        event OnForcingVariablesEventHandler OnForcingVariables;
        event OnWritingVariablesEventHandler OnWritingVariables;
        event BeforeOfflineBootApplicationEventHandler BeforeOfflineBootapplication;
        event AfterOfflineBootApplicationEventHandler AfterOfflineBootapplication;
        event BeforeApplicationResetEventHandler BeforeApplicationReset;
        event AfterApplicationResetEventHandler AfterApplicationReset;
        event BeforeMonitoringCycleStartingEventHandler BeforeMonitoringCycleStarting;
        event AfterMonitoringCycleFinishedEventHandler AfterMonitoringCycleFinished;
    }

    public interface IOnlineApplication10 : IOnlineApplication { }

    public interface IOnlineApplication12 : IOnlineApplication10
    {
        bool FlowControlEnabled { get; }
    }

    public interface IOnlineApplication14 : IOnlineApplication12
    {
        bool ReleaseForceValues();
    }

    public interface IOnlineApplication18 : IOnlineApplication14
    {
        void SetDataBreakpoint(string stData, int nLength, string[] tasks, HitCountCondition hitCountCondition, int nHitCount,
            bool bExecutionpoint, string stCondition, string stCodeToExecute, string stLogMessageFormat);
        void SetDataBreakpoint(int iArea, int iOffset, int nLength, string[] tasks, HitCountCondition hitCountCondition, int nHitCount,
            bool bExecutionpoint, string stCondition, string stCodeToExecute, string stLogMessageFormat);
        void AddMonitoringExpression(IMonitoringExpression monexp);
        void RemoveMonitoringExpression(IMonitoringExpression monexp);
        /// <summary>Reads the values of the watched expressions from the device.</summary>
        void UpdateMonitoringValues();
        /// <summary>Writes the prepared values of the expressions once.</summary>
        void WriteVariables(IMonitoringExpression[] expressions);
        /// <summary>Forces the prepared values of the expressions until they are released.</summary>
        void ForceVariables(IMonitoringExpression[] expressions);
    }

    public interface IOnlineApplication19 : IOnlineApplication18 { }

    public interface IOnlineApplication21 : IOnlineApplication19
    {
        void AddFlowExpression(IMonitoringExpression monexp);
    }

    public interface IOnlineApplication24 : IOnlineApplication21 { }
}
