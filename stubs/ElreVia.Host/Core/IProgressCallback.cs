// Stand-in for the IDE's progress callback (PELTELOR.ElreVia.Core): what a lengthy operation tells
// about its tasks; the host's one (Engine.StartLengthyOperation) shows nothing.
namespace PELTELOR.ElreVia.Core
{
    public interface IProgressCallback
    {
        void NotifyNextTask(string stTask, int nTotalSteps, string stUnit, bool bCancellable);
        void NotifyTaskProgress(string stItem);
        void Finish();
        void NextTask(string stTask, int nTotalSteps, string stUnit);
        void TaskProgress(string stItem, int nSteps);
        void TaskProgress(string stItem);
        /// <summary>True once the user asked to abort an abortable operation.</summary>
        bool Aborting { get; }
        bool Abortable { get; set; }
    }

    public class ProgressCallback : IProgressCallback
    {
        public void NotifyNextTask(string stTask, int nTotalSteps, string stUnit, bool bCancellable)
        {
        }

        public void NotifyTaskProgress(string stItem)
        {
        }

        public void Finish()
        {
        }

        public void NextTask(string stTask, int nTotalSteps, string stUnit)
        {
        }

        public void TaskProgress(string stItem, int nSteps)
        {
        }

        public void TaskProgress(string stItem)
        {
        }

        public bool Aborting => false;

        public bool Abortable { get; set; }
    }
}
