/*
 * Determines once whether the machine reports an internet connection, using the Windows
 * InternetGetConnectedState call, and keeps the answer in static fields. Startup launches the
 * check on a background task. IsInternetConnectionAvailable runs it synchronously if no check has
 * completed yet. Later calls return the stored answer and do not check again.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Utilities;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

namespace PELTELOR.ElreVia.LibManObject
{
    /// <summary>
    /// Internet connectivity related
    /// </summary>
    [TypeGuid("{99999999-48f2-4c37-8487-8d82141d8e6a}")]
    [SystemInterface("PELTELOR.ElreVia.LibManObject.InternetConnectivityChecker")]
    public class InternetConnectivityChecker : ISystemInstanceRequiresInitialization
    {
        /// <summary>
        /// Holds the last check's answer; it is meaningful only once s_bCheckPerformed is true.
        /// </summary>
        private static bool s_bInternetConnectionAvailable;
        private static bool s_bCheckPerformed = false;

        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);

        #region ISystemInstanceRequiresInitialization

        public void OnAllSystemInstancesAvailable()
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            CancellationToken ct = cts.Token;

            // Runs the check in the background without awaiting it; the token is never cancelled,
            // so it has no effect here.
            Task task = Task.Run(() => { CheckForInternetConnection(); }, ct);
        }

        #endregion

        internal static bool IsInternetConnectionAvailable()
        {
            if (!s_bCheckPerformed)
            {
                CheckForInternetConnection();
            }


            return s_bInternetConnectionAvailable;
        }

        /// <summary>
        /// Any failure of the native call, for instance a missing DLL, counts as no connection. The
        /// performed flag is set either way, so the result is not computed again unless this method
        /// is called directly.
        /// </summary>
        internal static void CheckForInternetConnection()
        {
            try
            {
                s_bInternetConnectionAvailable = InternetGetConnectedState(out int Description, 0);
            }
            catch
            {
                s_bInternetConnectionAvailable = false;
            }

            s_bCheckPerformed = true;
        }
    }
}
