/*
 * Reports, for one device, whether the task groups of its applications are spread over more than
 * one core, both as a licensed software metric and as a licensed feature flag. Initialize stores
 * the project handle and device guid, then asks the shared TaskGroupAssignmentMetricStorage
 * singleton to evaluate each application of that device. ObjectAdded and CodeChanged trigger
 * re-evaluation. Metrics reads the stored per-application results back, keeping only applications
 * that still exist and belong to the device, and FeatureInUse and Size are derived from those
 * results. The storage is shared by every provider instance, so it can also hold applications of
 * other devices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LicenseManagement;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigObject.LicensedSoftwareMetrics
{
    [TypeGuidAttribute("{11111111-20df-4fc0-bdce-2f1465c8f804}")]
    public class TaskGroupAssignmentLicensedSoftwareMetricProvider : ILicensedSoftwareMetricProvider2, ILicensedSoftwareMetricProvider, IDisplayableLicensedSoftwareMetricsItem, ILicensedFeatureProvider
    {
        public void Initialize(bool firstCall)
        {
        }

        /// <summary>
        /// IsApplicationOfOurDevice, ObjectAdded and ComputeMetric read these fields, so
        /// Initialize(int, Guid) has to run before them.
        /// </summary>
        Guid _gdDevice;
        int _iProjectHandle;

        /// <summary>
        /// Returns false when the device manager is absent, when no PLC device is found for the
        /// application, or when that device differs from the one this provider was initialized for.
        /// </summary>
        bool IsApplicationOfOurDevice(Guid gdApplication)
        {
            var device = APEnvironment.DeviceMgrOrNull?.GetPlcDevice(_iProjectHandle, gdApplication);
            return device != null && device.ObjectGuid == _gdDevice;
        }

        /// <summary>
        /// Re-evaluates every application held in the shared storage that still exists in the
        /// project, without filtering by device.
        /// </summary>
        void ComputeMetric()
        {
            foreach (var kvp in TaskGroupAssignmentMetricStorage.Instance.AllApplicationMetrics)
            {
                var gdApp = kvp.Key;
                // make sure the application is not undone already - in that case we do nothing here
                if (APEnvironment.ObjectMgr.ExistsObject(_iProjectHandle, gdApp))
                {
                    TaskGroupAssignmentMetricStorage.Instance.DetermineTaskGroupAssignmentUsageOfApplication(_iProjectHandle, gdApp);
                }
            }
        }

        public string Description
        {
            get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "TaskGroupAssignment"); }
        }

        public ILicensedSoftwareMetricsCategory Category
        {
            get { return null; }
        }

        public Icon Icon
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.TaskConfigObject.LicensedSoftwareMetrics.Resources.Cpu.ico");
            }
        }

        public bool Available
        {
            get { return true; }
        }

        public ulong Size
        {
            // Reading Size evaluates FeatureInUse, and so enumerates Metrics, then maps the
            // resulting true, false or null through the download license provider.
            get { return (ulong)TaskGroupAssignmentLicenseCheckableDuringDownloadProvider.MapFeatureInUseToSize(FeatureInUse); }
        }

        public IEnumerable<ILicensedSoftwareMetric> Metrics
        {
            get
            {
                // This is a lazy iterator, so the existence and device checks run again on every
                // enumeration, using the primary project's handle.
                int iProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
                foreach (var kvp in TaskGroupAssignmentMetricStorage.Instance.AllApplicationMetrics)
                {
                    var gdApp = kvp.Key;
                    // make sure the application is not undone already - in that case we do nothing here
                    if (APEnvironment.ObjectMgr.ExistsObject(iProjectHandle, gdApp) && IsApplicationOfOurDevice(gdApp))
                    {
                        // set description of the metric to the name of the application for which it is determined:
                        var mos = APEnvironment.ObjectMgr.GetMetaObjectStub(iProjectHandle, gdApp);
                        // The metric object is the one held in the shared storage, so the
                        // application's current name is written onto it each time it is
                        // enumerated.
                        kvp.Value.Description = mos.Name;

                        yield return kvp.Value;
                    }
                }
            }
        }

        public string Unit
        {
            get { return string.Empty; }
        }

        public int SortOrder
        {
            get { return -9999; }
        }

        public IEnumerable<Type> RelevantObjectTypes
        {
            // project structure also includes application, therefore applications must be considered to be relevant as well
            get { return new Type[] { typeof(ITaskConfigObject), typeof(IApplicationObject) }; }
        }

        /// <summary>
        /// Every object counts as relevant, whatever its guid or device.
        /// </summary>
        public bool IsRelevantObject(int nProjectHandle, Guid gdObject, Guid gdDevice)
        {
            return true;
        }

        public ILicensedSoftwareMetricProvider Duplicate()
        {
            // The new instance has no project handle or device yet and needs Initialize(int, Guid)
            // before use.
            return new TaskGroupAssignmentLicensedSoftwareMetricProvider();
        }

        public void Initialize(int iProjectHandle, Guid gdDevice)
        {
            _iProjectHandle = iProjectHandle;
            _gdDevice = gdDevice;
            // Only applications whose PLC device is this provider's device are evaluated; others
            // are left out of the storage here.
            foreach (var v in APEnvironment.ObjectMgrUtilities.GetAllObjects(iProjectHandle, typeof(IApplicationObject)))
            {
                var gdApplication = v.MetaObject.ObjectGuid;

                // consider only applications which use our device:
                if (IsApplicationOfOurDevice(gdApplication))
                {
                    TaskGroupAssignmentMetricStorage.Instance.DetermineTaskGroupAssignmentUsageOfApplication(_iProjectHandle, gdApplication);
                }
            }
        }

        public bool ObjectAdded(Guid gdObject, Guid gdParentObject)
        {
            // An object added below an application, such as a task configuration, is judged by its
            // parent; if the added object is itself an application, it is evaluated directly.
            Guid gdAppRelevantForDetermination = gdParentObject;
            var stub = APEnvironment.ObjectMgr.GetMetaObjectStub(_iProjectHandle, gdObject);
            if (stub != null && typeof(IApplicationObject).IsAssignableFrom(stub.ObjectType))
            {
                gdAppRelevantForDetermination = gdObject;
            }

            // consider only applications which use our device:
            if (IsApplicationOfOurDevice(gdAppRelevantForDetermination))
            {
                TaskGroupAssignmentMetricStorage.Instance.DetermineTaskGroupAssignmentUsageOfApplication(_iProjectHandle, gdAppRelevantForDetermination);
            }

            // Returns false in every case, after any re-evaluation.
            return false;
        }

        public bool ObjectRemoved(Guid gdObject)
        {
            return false;
        }

        public bool ObjectRenamed(Guid gdObject)
        {
            return false;
        }

        public void CodeChanged(Guid gdApplication, bool bClean)
        {
            // The application guid and clean flag are not used; all stored applications are
            // re-evaluated.
            ComputeMetric();
        }

        public uint ProductCode
        {
            get { return 8785u; }
        }

        public string UnitLicenseLimit
        {
            get { return Unit; }
        }

        public double ConversionFactor
        {
            get { return 1.0; }
        }

        public bool SupportsObjectModified
        {
            get { return true; }
        }

        public bool ObjectModified(Guid gdObject)
        {
            return false;
        }

        public string GetMetricSizeToolTipText(bool bChildNode)
        {
            return string.Empty;
        }

        #region ILicensedFeatureProvider Members

        public bool? FeatureInUse
        {
            get
            {
                // Example: metrics with values true, null and false give true; false and null give
                // false; only null values, or no metrics at all, give null.
                var allDefined = Metrics.OfType<ILicensedFeature>().Where(lsm => lsm.FeatureInUse.HasValue);
                if (allDefined.Any())
                {
                    foreach (var lsm in allDefined)
                    {
                        if (lsm.FeatureInUse.Value)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion
    }
}
