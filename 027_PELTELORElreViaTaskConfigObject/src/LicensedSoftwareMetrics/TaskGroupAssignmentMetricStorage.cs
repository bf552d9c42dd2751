/*
 * Keeps one metric per application guid in a process-wide singleton and sets each metric's
 * FeatureInUse from the task groups of that application's task configuration. Entries are created
 * on first evaluation and nothing here removes them, so readers check that the application still
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigObject.LicensedSoftwareMetrics
{
    internal class TaskGroupAssignmentMetricStorage
    {
        internal static TaskGroupAssignmentMetricStorage Instance { get; } = new TaskGroupAssignmentMetricStorage();

        private TaskGroupAssignmentMetricStorage()
        {
        }

        internal IEnumerable<KeyValuePair<Guid, TaskGroupAssignmentLicensedSoftwareMetric>> AllApplicationMetrics { get { return _htApplications; } }

        internal void DetermineTaskGroupAssignmentUsageOfApplication(int projectHandle, Guid gdApplication)
        {
            // The entry is created first, so an application without a task configuration is still
            // listed, keeping whatever FeatureInUse its metric already had.
            ConsiderApplication(gdApplication);
            // Only the first task configuration found under the application is considered.
            var tco = APEnvironment.ObjectMgrUtilities.GetAllMetaObjectStubs(projectHandle, typeof(ITaskConfigObject), gdApplication).FirstOrDefault();
            if (null == tco)
            {
                return;
            }

            TaskGroupAssignmentLicensedSoftwareMetric tgalsm;
            if (!_htApplications.TryGetValue(gdApplication, out tgalsm))
            {
                return;
            }

            // If the object is not an ITaskConfigObject7, the method returns and the previous
            // FeatureInUse value stays.
            var itco = APEnvironment.ObjectMgr.GetObjectToRead(projectHandle, tco.ObjectGuid).Object as ITaskConfigObject7;
            if (null == itco)
            {
                return;
            }

            var taskGroups = itco.GetTaskGroups();
            HashSet<int> usedTaskGroupIds = new HashSet<int>();
            int numberOfAssignedTaskGroupsToNoCore = 0;
            // Groups whose core is -3 are counted separately; every other core value goes into a
            // set, so duplicates count once.
            foreach (int scId in taskGroups.Select(tg => tg.Core))
            {
                if (-3 == scId)
                {
                    ++numberOfAssignedTaskGroupsToNoCore;
                }
                else
                {
                    usedTaskGroupIds.Add(scId);
                }
            }

            // Example: cores 0, 0, -3 give a count of 1 and one distinct core, so false; cores 0,
            // 1 give two distinct cores, so true; cores -3, -3 give a count of 2, so true.
            tgalsm.FeatureInUse = numberOfAssignedTaskGroupsToNoCore > 1 || usedTaskGroupIds.Count > 1;
        }

        private readonly Dictionary<Guid, TaskGroupAssignmentLicensedSoftwareMetric> _htApplications = new Dictionary<Guid, TaskGroupAssignmentLicensedSoftwareMetric>();

        private void ConsiderApplication(Guid gdApp)
        {
            if (!_htApplications.ContainsKey(gdApp))
            {
                _htApplications[gdApp] = new TaskGroupAssignmentLicensedSoftwareMetric();
            }
        }
    }
}
