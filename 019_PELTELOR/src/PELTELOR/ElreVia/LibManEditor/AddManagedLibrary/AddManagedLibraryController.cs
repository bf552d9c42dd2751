using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ProjectInfoObject;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
  /// <summary>
  /// Class managing the add library dialog
  /// </summary>
  internal class AddManagedLibraryController : AbstractAddLibraryController, IAddManagedLibraryViewListener
  {
    private readonly IAddManagedLibraryModelListener _modelListener;
    private IAddManagedLibraryBrowserControl _libraryBrowser;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="modelListener">The model listener</param>
    internal AddManagedLibraryController(IAddManagedLibraryModelListener modelListener)
    {
      _modelListener = modelListener;
    }

    /// <summary>
    /// Initialize
    /// </summary>
    /// <param name="projectHandle">System's unique id for project</param>
    /// <param name="objectGuid">Guid of object to add library to</param>
    /// <param name="libraryBrowser">The library browser to use in tab with explicit library version selection</param>
    public void Initialize(int projectHandle, Guid objectGuid, IAddManagedLibraryBrowserControl libraryBrowser)
    {
      // init controls
      _libraryBrowser = libraryBrowser;
      // The browser is set up before the filter state exists, so it must not call the callbacks
      // until the method below has run.
      _libraryBrowser.Initialize(LibraryBrowserFilterCallback, LibraryBrowserBlacklistCallback);

      // check for filter/blacklisted libraries and call regular callback handler
      CreateLibraryFilterAndDetermineBlacklistedLibraries(projectHandle, objectGuid);
    }

    /// <summary>
    /// The selection has changed
    /// </summary>
    public void LibraryBrowserSelectionChanged()
    {
      IEnumerable<SelectionInfo> selInfo;

      bool bInsertingPossible = _libraryBrowser.GetSelection(out selInfo);
      _modelListener.SetEnabled(EEditorPosition.Ok, bInsertingPossible);
    }

    /// <summary>
    /// Confirm the selection changes
    /// </summary>
    /// <param name="addResult">Information about performed operation; null when nothing can be added</param>
    /// <returns>true if at least one library is to be added</returns>
    public bool ApplyChanges(out IEnumerable<AbstractAddInfo> addResult)
    {
      addResult = null;
      IEnumerable<LibrarySelectionInfo> libraries;
      if (!this.CanApplyChanges(out libraries))
      {
        return false;
      }

      List<AbstractAddInfo> addInfos = new List<AbstractAddInfo>();
      foreach (LibrarySelectionInfo libInfo in libraries)
      {
        string stDispName = libInfo.LibraryDisplayName;
        IManagedLibrary library = libInfo.Library;

        AbstractAddInfo addInfo;
        if (this.ApplyOneChange(out addInfo, stDispName, library))
        {
          addInfos.Add(addInfo);
        }
      }
      // Only libraries found in a repository are kept. Returns false if none remain.
      addResult = addInfos;
      return Enumerable.Any(addResult);
    }

    private bool ApplyOneChange(out AbstractAddInfo addResult, string libraryDisplayName, IManagedLibrary library)
    {
      string name;
      string vendor;
      ILibraryVersion ver;
      Common.ParseDisplayName(libraryDisplayName, out name, out ver, out vendor);
      // The namespace uses "*" as the version. For example, name Foo and vendor Bar give "Foo, *
      // (Bar)".
      string nsAtInsertWithVersion = string.Format("{0}, * ({1})", name, vendor);

      IProjectInfoObject pio = library.ProjectInfo;
      string placeholderInLib = pio != null ? pio.GetValue("Placeholder") as string : null;
      
      // Order of checks: a placeholder in the library itself, then the container flag, then the
      // interface flag, then the device placeholder mapping, and finally a plain reference.
      if (placeholderInLib != null)
      {
        // Insert placeholder libraries with reference.
        // Special twist for migration: the left of the ns of the reference is the library name with version,
        // not the placeholder name. 
        var nsAtInsertFinal = IsPlaceholderDefined(placeholderInLib) ? null : libraryDisplayName;
        addResult = new AddPlaceholderInfo(placeholderInLib, nsAtInsertWithVersion, nsAtInsertFinal, null);
        return true;
      }
      else if (IsBoolFlagSet(pio, "IsContainerLibrary"))
      {
        addResult = new AddLibraryInfo(libraryDisplayName, null);
        return true;
      }
      else if (IsBoolFlagSet(pio, "IsInterfaceLibrary"))
      {
        // Interface libraries are referenced by the version-free "name, * (vendor)" form instead
        // of a fixed version.
        addResult = new AddLibraryInfo(nsAtInsertWithVersion, null);
        return true;
      }

      // Check for placeholder in device mapping
      IMetaObjectStub parentDevice = Common.GetParentDeviceObject(_projectHandle, _objectGuid);
      IDeviceIdentification id = parentDevice != null ? Common.GetDeviceIdentification(parentDevice) : null;
      string placeholderForLib,
             settingServerForLib;
      string nsAtInsert;

      // With no parent device, null target settings are passed on. The namespace found by the
      // lookup is not used.
      if (Common.FindPlaceholderForLibrary(id != null ? APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(id) : null,
                                            libraryDisplayName,
                                            out placeholderForLib,
                                            out nsAtInsert,
                                            out settingServerForLib))
      {
        addResult = new AddPlaceholderInfo(placeholderForLib, nsAtInsertWithVersion, null, settingServerForLib);
        return true;
      }

      // add normal library
      addResult = new AddLibraryInfo(libraryDisplayName, null);
      return true;
    }

    /// <summary>
    /// Discard the changes made
    /// </summary>
    public void DiscardChanges()
    {
      _libraryBrowser.Cancel();
    }

    private bool IsBoolFlagSet(IProjectInfoObject pio, string stFlagName)
    {
      object val = pio != null ? pio.GetValue(stFlagName) : null;
      // Only a boxed bool true counts. A missing value, or a value of any other type, counts as
      // not set.
      return (val is bool) && ((bool)val == true);
    }

    private bool CanApplyChanges(out IEnumerable<LibrarySelectionInfo> libraries)
    {
      List<LibrarySelectionInfo> foundLibraries = new List<LibrarySelectionInfo>();

      IEnumerable<SelectionInfo> selInfo;

      _libraryBrowser.GetSelection(out selInfo);

      foreach (SelectionInfo s in selInfo)
      {
        IManagedLibrary lib = null;
        IManagedLibraryRepository libRepos;
        lib = APEnvironment.ManagedLibraryMgr.FindLibrary(s.LibraryDisplayName, out libRepos);
        if (lib!=null)
        {
          foundLibraries.Add(new LibrarySelectionInfo(s.LibraryDisplayName, lib));
        }
      }

      libraries = foundLibraries;

      return Enumerable.Any(libraries);
    }

    /// <summary>
    /// Resolves the placeholder for the nearest application above the object, or for Guid.Empty if
    /// there is none.
    /// </summary>
    private bool IsPlaceholderDefined(string placeholder)
    {
      IMetaObjectStub parentApplication = GetParentApplicationObject();
      string settingsServerName;
      bool searchWithWildcard;
      return APEnvironment.LibraryLoader.ResolvePlaceholderLibrary(_projectHandle, 
        parentApplication != null ? parentApplication.ObjectGuid : Guid.Empty, 
        placeholder, null, true, APEnvironment.LibraryLoader.DefaultPlaceholderResolverTypeGuid,
        out settingsServerName, out searchWithWildcard) != null;
    }

    private IMetaObjectStub GetParentApplicationObject()
    {
      int projectHandle = _projectHandle;
      Guid objectGuid = _objectGuid;
      // Walks up the parent chain until an application object is found or the root (Guid.Empty) is
      // reached.
      while (objectGuid != Guid.Empty)
      {
        IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, objectGuid);
        Debug.Assert(mos != null);
        if (typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType))
        {
          return mos;
        }
        objectGuid = mos.ParentObjectGuid;
      }
      return null;
    }

    /// <summary>
    /// Filter callback function for library browser.
    /// </summary>
    /// <remarks>
    /// Relies on correct <see cref="_filter"/> initialisation.
    /// </remarks>
    /// <param name="library">library to check</param>
    private bool LibraryBrowserFilterCallback(IManagedLibrary library)
    {
      if (library == null)
      {
        return false;
      }

      IManagedLibrary2 library2 = library as IManagedLibrary2;
      if (library2 == null)
      {
        return true;
      }

      // The manager is always available here, so only the library needs the IManagedLibrary2
      // check. The provider filter always runs in expert mode.
      return DeviceSpecificFilter(library2, APEnvironment.ManagedLibraryMgr) &&
             FilterProviderFilter(library2, true);
    }

    /// <summary>
    /// Instances of this struct contain infos about a library.
    /// Required to hold dynamic library type declaration.
    /// </summary>
    private struct LibrarySelectionInfo
    {
      internal LibrarySelectionInfo(string displayName, IManagedLibrary library)
      {
        LibraryDisplayName = displayName;
        Library = library;
      }

      internal string LibraryDisplayName { get; }

      internal IManagedLibrary Library { get; }

    } // struct LibrarySelectionInfo

  } // class AddManagedLibraryController
} // PELTELOR.ElreVia.LibManEditor.AddManagedLibrary namespace
