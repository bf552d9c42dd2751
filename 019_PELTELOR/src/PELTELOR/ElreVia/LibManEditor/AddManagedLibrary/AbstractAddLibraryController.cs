/*
 * Base for the add-library dialog controllers. It narrows what the library browsers may show for a
 * given project object. CreateLibraryFilterAndDetermineBlacklistedLibraries must run before the
 * filter methods, because it sets the project handle, object guid, device filter, blacklist and
 * flags they read. The derived controllers wrap DeviceSpecificFilter and FilterProviderFilter into
 * browser filter callbacks. LibraryBrowserBlacklistCallback is handed to the browsers as the
 * blacklist callback.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.ProjectInfoObject;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
  /// <summary>
  /// Class managing the add library dialog
  /// </summary>
  internal abstract class AbstractAddLibraryController
  {
    protected int _projectHandle;
    protected Guid _objectGuid;
    protected LibraryManagerFilter _filter;
    protected bool _belowDevice;
    private IList<string> _blacklistedLibraries;
    private bool _primaryProjectIsLibrary;
    /// <summary>
    /// Caches, per category id, whether that category is named "Target" or lies below one; being
    /// static, it is shared by all controllers and is never cleared.
    /// </summary>
    private static readonly LDictionary<Guid, bool> s_categoryIsTarget = new LDictionary<Guid, bool>();

    protected void CreateLibraryFilterAndDetermineBlacklistedLibraries(int projectHandle, Guid objectGuid)
    {
      _projectHandle = projectHandle;
      _objectGuid = objectGuid;

      // When no parent device identification is found, id is null and _belowDevice stays false, so
      // DeviceSpecificFilter can fall through to the library-project or PoolLibMan rules.
      IDeviceIdentification id = Common.GetDeviceIdentification(Common.GetParentDeviceObject(projectHandle, objectGuid));

      _filter = null;
      _belowDevice = false;
      if (id != null)
      {
        _belowDevice = true;

        // check for filter/blacklisted libraries and call regular callback handler
        ITargetSettings ts = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(id);
        // Each level of the section path is null-checked before indexing deeper, so target
        // settings without a library-management section simply leave _filter null.
        if (ts != null && ts.Sections != null && ts.Sections["library-management"] != null && ts.Sections["library-management"].SubSections != null)
        {
          // Filter providers
          if (ts.Sections["library-management"].SubSections["library-manager-filter"] != null)
          {
            ITargetSection section = ts.Sections["library-management"].SubSections["library-manager-filter"];
            _filter = new LibraryManagerFilter(section);
          }
          // Assigned only when the library-management section exists; otherwise the field keeps
          // whatever value it had before.
          _blacklistedLibraries = Common.GetBlacklistedLibrariesFromDeviceDescr(ts);
        }
      }

      // If the primary project is a library, we must not apply the PoolLibMan filter because then no target libraries could be added at all.
      _primaryProjectIsLibrary = APEnvironment.Engine.Projects.PrimaryProject != null && string.Equals(System.IO.Path.GetExtension(APEnvironment.Engine.Projects.PrimaryProject.Path), ".library", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Every registered provider must accept the library; the first refusal rejects it.
    /// </summary>
    protected bool FilterProviderFilter(IManagedLibrary2 library, bool bExpertMode)
    {
      foreach (ILibraryFilterProvider provider in APEnvironment.LibraryFilterProviders)
      {
        if (!provider.DisplayLibrary(_projectHandle, _objectGuid, library.DisplayName, bExpertMode))
        {
          return false;
        }
      }
      return true;
    }

    protected bool LibraryBrowserBlacklistCallback(string stDisplayName)
    {
      if (Common.IsLibraryBlacklistedInDeviceDescr(stDisplayName, _blacklistedLibraries))
        return false;
      else
        return true;
    }

    /// <summary>
    /// Rules apply in order: blacklist, device filter, below-device accept-all, library-project
    /// accept-all, then the Target category check; e.g. under a device whose settings lack a filter
    /// section, any library not on the blacklist passes.
    /// </summary>
    protected bool DeviceSpecificFilter(IManagedLibrary2 library, IManagedLibraryManager2 libraryManager)
    {
      if (library != null && Common.IsLibraryBlacklistedInDeviceDescr(library.DisplayName, _blacklistedLibraries))
      {
        return false;
      }

      if (_filter != null)
      {
        return _filter.Match(library, APEnvironment.ManagedLibraryMgr);
      }
      else if (_belowDevice)
      {
        return true;
      }
      else if (_primaryProjectIsLibrary)
      {
        // Do nothing when the project is a library.
        // Always allow instantiating target libraries on self.
        return true;
      }
      else
      {
        // else test for PoolLibMan and ignore the Target library category.
        return DeviceSpecificFilterPoolLibManOfProject(library, libraryManager);
      }
    }

    /// <summary>
    /// Rejects the library if any of its categories is "Target" or descends from it; a null library
    /// or one without categories passes.
    /// </summary>
    private bool DeviceSpecificFilterPoolLibManOfProject(IManagedLibrary2 library, IManagedLibraryManager2 libraryManager)
    {
      Guid[] categories = library != null ? library.CategoryIds : null;
      if (categories == null)
      {
        return true;
      }

      foreach (Guid categoryId in categories)
      {
        bool isTargetCategory;
        if (!s_categoryIsTarget.TryGetValue(categoryId, out isTargetCategory))
        {
          // Check whether the category is "Target" or below this category.
          ILibraryCategory category = libraryManager.GetLibraryCategory(categoryId);
          // Cached as false before the walk, so a chain that ends without a "Target" ancestor is
          // remembered as non-target.
          s_categoryIsTarget[categoryId] = false;
          isTargetCategory = false;
          while (category != null)
          {
            if (category.DefaultName == "Target")
            {
              s_categoryIsTarget[categoryId] = true;
              isTargetCategory = true;
              break;
            }
            // The walk climbs parent by parent and stops when GetLibraryCategory returns null;
            // e.g. a category whose parent is "Target" is cached true and the library is rejected.
            category = libraryManager.GetLibraryCategory(category.ParentCategoryId);
          }
        }

        if (isTargetCategory)
        {
          return false;
        }
      }

      return true;
    }

  } // abstract class AbstractAddLibraryController

} // PELTELOR.ElreVia.LibManEditor.AddManagedLibrary namespace
