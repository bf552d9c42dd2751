using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.LibManEditor.BrowserControl;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
  /// <summary>
  /// Class managing the add library dialog
  /// </summary>
  internal class AddLibraryWithoutPlaceholderController : AbstractAddLibraryController, IAddLibraryWithoutPlaceholderViewListener
  {
    private readonly IAddLibraryWithoutPlaceholderModelListener _modelListener;
    private ILibraryBrowserControl _libraryBrowser;
    private ILibraryBrowserControl _defaultLibraryBrowser;

    private string _stPlaceholderName;
    private EEditorPosition _eCurrActiveLibrarySelection;
    private bool _bPlaceholdersCollected;

    /// <summary>
    /// Keys under which each browser stores its view state separately. Changing them loses the
    /// saved state.
    /// </summary>
    private static readonly Guid GUID_PERSISTENCYKEY = new Guid("{D29042DC-59ED-4894-9AE6-4AEEA9A11397}");
    private static readonly Guid GUID_PERSISTENCYKEY2 = new Guid("{B03F0533-0867-4b3c-BAB1-49EE7BEE05BC}");

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="modelListener">The model listener</param>
    internal AddLibraryWithoutPlaceholderController(IAddLibraryWithoutPlaceholderModelListener modelListener)
    {
      _modelListener = modelListener;
    }

    /// <summary>
    /// Filter callback function for library browser.
    /// </summary>
    /// <remarks>
    /// Relies on correct <see cref="_filter"/> initialisation.
    /// </remarks>
    /// <param name="library">library to check</param>
    /// <param name="libraryManager">The library manager</param>
    /// <param name="bExpertMode">Whether the caller is currently in expert mode</param>
    /// <returns></returns>
    private bool LibraryBrowserFilterCallback(IManagedLibrary library, IManagedLibraryManager libraryManager, bool bExpertMode)
    {
      // Null libraries are hidden. Libraries or managers without the newer interfaces are shown
      // without filtering.
      if (library == null)
      {
        return false;
      }
      if (libraryManager == null)
      {
        return true;
      }

      IManagedLibrary2 library2 = library as IManagedLibrary2;
      if (library2 == null)
      {
        return true;
      }

      IManagedLibraryManager2 libraryManager2 = libraryManager as IManagedLibraryManager2;
      if (libraryManager2 == null)
      {
        return true;
      }

      return DeviceSpecificFilter(library2, libraryManager2) &&
             FilterProviderFilter(library2, bExpertMode);
    }

    /// <summary>
    /// Initialize with from controller instantiating object
    /// </summary>
    /// <param name="nProjectHandle">The project handle</param>
    /// <param name="objectGuid">the guid of the instantiating object</param>
    /// <param name="libraryBrowser">The library browser to use in tab with explicit library version selection</param>
    /// <param name="defaultLibraryBrowser">The library browser to use in tab with default library version</param>
    public void Initialize(int nProjectHandle,
                           Guid objectGuid,
                           ILibraryBrowserControl libraryBrowser,
                           ILibraryBrowserControl defaultLibraryBrowser)
    {
      _libraryBrowser = libraryBrowser;
      _defaultLibraryBrowser = defaultLibraryBrowser;

      _eCurrActiveLibrarySelection = EEditorPosition.LibrarySelectionFixedVersion;
      _stPlaceholderName = string.Empty;

      // Must run before the browsers are initialized, because their filter callbacks read the
      // filter state set here.
      CreateLibraryFilterAndDetermineBlacklistedLibraries(nProjectHandle, objectGuid);

      _libraryBrowser.Initialize(true,
                                 true,
                                 AddLibraryWithoutPlaceholderController.GUID_PERSISTENCYKEY,
                                 LibraryBrowserFilterCallback,
                                 LibraryBrowserBlacklistCallback);

      _defaultLibraryBrowser.Initialize(true,
                                        true,
                                        AddLibraryWithoutPlaceholderController.GUID_PERSISTENCYKEY2,
                                        LibraryBrowserFilterCallback,
                                        LibraryBrowserBlacklistCallback);

      _modelListener.SetVisible(EEditorPosition.LibraryRepository, true);
    }

    /// <summary>
    /// Updates the placeholder combo box with all placeholder names from the project
    /// </summary>
    public void DeterminePlaceholders()
    {
      // The flag is set in finally, so even a failed collection is never retried for this
      // controller.
      if (_bPlaceholdersCollected)
      {
        // We might get called twice in situations where the project directory is already refreshed.
        return;
      }
      // Any failure while collecting is ignored, and the combo box is then not updated.
      try
      {
        IDeviceCatalogueFilter plcFilter = APEnvironment.TryCreatePLCFilter();
        LHashSet<string> placeholderNames = new LHashSet<string>();

        foreach (IDeviceDescription deviceDescription in APEnvironment.DeviceRepository.GetAllDevices())
        {
          DeterminePlaceholdersOfDevice(deviceDescription, plcFilter, placeholderNames);
        }

        foreach (ILibraryProfileEntry entry in Common.LibraryProfileMgr.GetEntries())
        {
          if (!String.IsNullOrEmpty(entry.PlaceholderName))
          {
            placeholderNames.Add(entry.PlaceholderName);
          }
        }

        _modelListener.ShowPlaceholderNames(placeholderNames);
      }
      catch
      {
      }
      finally
      {
        _bPlaceholdersCollected = true;
      }
    }

    /// <summary>
    /// The placeholder name has changed
    /// </summary>
    /// <param name="stPlaceholderName">The placeholder name (valid name or empty string)</param>
    public void PlaceholderNameChanged(string stPlaceholderName)
    {
      _stPlaceholderName = stPlaceholderName;
      this.UpdateControlStates();
    }

    /// <summary>
    /// The search text has changed
    /// </summary>
    /// <param name="stSearchText">The text to search for (may be empty string)</param>
    public void SearchTextChanged(string stSearchText)
    {
      // determine FTS keywords of all displayed libraries

      IManagedLibrary[] libs;

      IManagedLibraryRepository[] libRepos;

      ActiveLibraryBrowser.GetDisplayedLibraries(out libs, out libRepos);

      // A set is used because several repositories can list the same display name, and each name
      // should be passed only once.
      LHashSet<string> displayNames = new LHashSet<string>();

      foreach (IManagedLibrary lib in libs)
      {
        displayNames.Add(lib.DisplayName);
      }

      string[] displayedLibs = new string[displayNames.Count];
      displayNames.CopyTo(displayedLibs);

      ActiveLibraryBrowser.SetFulltextSearchString(stSearchText, displayedLibs);
    }

    /// <summary>
    /// Open the library repository dialog
    /// </summary>
    public void OpenLibraryRepositoryDialog()
    {
      LibraryRepositoryDialog dlg = new LibraryRepositoryDialog();

      dlg.ShowDialog(APEnvironment.FrameForm);

      // Reinit libraries, because repository may have changed
      _libraryBrowser.Initialize(true,
                                 true,
                                 AddLibraryWithoutPlaceholderController.GUID_PERSISTENCYKEY,
                                 LibraryBrowserFilterCallback,
                                 LibraryBrowserBlacklistCallback);
      _defaultLibraryBrowser.Initialize(true,
                                        true,
                                        AddLibraryWithoutPlaceholderController.GUID_PERSISTENCYKEY2,
                                        LibraryBrowserFilterCallback,
                                        LibraryBrowserBlacklistCallback);
    }

    /// <summary>
    /// Show the details for the currently selected library
    /// </summary>
    public void ShowDetails()
    {
      IManagedLibrary mLib = null;
      IManagedLibraryRepository mRepo = null;
      IManagedLibraryManager libMgr = APEnvironment.ManagedLibraryMgr;
      string[] sel;

      sel = ActiveLibraryBrowser.SelectedDisplayNames;
      // Details are shown only for exactly one selected library that is found in a repository.
      if (sel != null && sel.Length == 1)
      {
        mLib = libMgr.FindLibrary(sel[0], out mRepo);
        if (mLib != null && mRepo != null)
        {
          ManagedLibraryDetailsDialog dlg = new ManagedLibraryDetailsDialog();
          dlg.Initialize(mLib, mRepo, Guid.Empty);
          dlg.ShowDialog(APEnvironment.FrameForm);
        }
      }
    }

    /// <summary>
    /// The currently active library is different from previous state
    /// </summary>
    /// <param name="eCurrActiveLibrarySelection">The currently active library</param>
    public void ActiveLibrarySelectionChanged(EEditorPosition eCurrActiveLibrarySelection)
    {
      _eCurrActiveLibrarySelection = eCurrActiveLibrarySelection;
      // Switching tabs clears the search text in the view and in both browsers, so that no filter
      // stays active in the hidden tab.
      _modelListener.ShowSearchText(string.Empty);

      _libraryBrowser.SetFulltextSearchString(string.Empty, null);
      _defaultLibraryBrowser.SetFulltextSearchString(string.Empty, null);

      this.UpdateControlStates();
    }

    /// <summary>
    /// The selection has changed
    /// </summary>
    public void LibraryBrowserSelectionChanged()
    {
      this.UpdateControlStates();
    }

    /// <summary>
    /// Confirm the selection changes
    /// </summary>
    /// <returns>whether "inserting" should be executed</returns>
    public bool ApplyChanges(out string[] selectedLibraries)
    {
      bool bInsertingPossible = UpdateControlStates();

      if (EEditorPosition.LibrarySelectionFixedVersion == _eCurrActiveLibrarySelection)
      {
        selectedLibraries = _libraryBrowser.SelectedDisplayNames;
      }
      else
      {
        // The default-version tab yields one entry of the form "#placeholder#library". For
        // example, placeholder P and library L give "#P#L".
        string stLibrary = _defaultLibraryBrowser.SelectedDisplayNames.Any()
             ? _defaultLibraryBrowser.SelectedDisplayNames[0]
             : string.Empty;
        selectedLibraries = new string[] { string.Format("#{0}#{1}", _stPlaceholderName, stLibrary) };
      }

      return bInsertingPossible;
    }

    /// <summary>
    /// Discard the changes made
    /// </summary>
    public void DiscardChanges()
    {
      ActiveLibraryBrowser.Cancel();
    }

    private bool CanDeterminePlaceholdersOfDevice(IDeviceDescription deviceDescription,
                                                  IDeviceCatalogueFilter filter)
    {
      // Without a catalogue filter, only top-level PLC devices that are visible in the catalogue
      // count. With a filter, the filter alone decides.
      if (filter == null)
      {
        if (!deviceDescription.AllowTopLevel)
        {
          return false;
        }
        else if (deviceDescription.HideInCatalogue)
        {
          return false;
        }
        else if (deviceDescription.DeviceIdentification.Type != 4096) // PLC device type
        {
          return false;
        }
      }
      else if (!filter.Match(deviceDescription))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Calculates the placeholder names that are used in library-management sections of the specified device.
    /// </summary>
    /// <param name="deviceDescription">The device whose placeholder names are determined.</param>
    /// <param name="filter">Filter to determine which devices are of interest.</param>
    /// <param name="placeholderNames">Existing HashSet for saving new placeholder names into.</param>
    private void DeterminePlaceholdersOfDevice(IDeviceDescription deviceDescription,
                                               IDeviceCatalogueFilter filter,
                                               LHashSet<string> placeholderNames)
    {
      // Errors for one device are ignored, so that the other devices are still scanned.
      try
      {
        if (!CanDeterminePlaceholdersOfDevice(deviceDescription, filter))
        {
          return;
        }

        ITargetSettings ts = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(deviceDescription.DeviceIdentification);
        ITargetSection libMngmtSection = ts != null && ts.Sections != null ? ts.Sections["library-management"] : null;
        ITargetSection placeholderLibrariesSection = libMngmtSection != null && libMngmtSection.SubSections != null ? libMngmtSection.SubSections["placeholder-libraries"] : null;
        if (placeholderLibrariesSection != null && placeholderLibrariesSection.Settings != null)
        {
          foreach (ITargetSetting setting in placeholderLibrariesSection.Settings)
          {
            string name = setting.Name;
            if (!String.IsNullOrEmpty(name))
            {
              placeholderNames.Add(name);
            }
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Update the states of the disabled controls
    /// </summary>
    /// <returns>whether inserting is possible with the current selection</returns>
    private bool UpdateControlStates()
    {
      bool bInsertingPossible;
      bool bDetailsPossible;

      if (EEditorPosition.LibrarySelectionFixedVersion == _eCurrActiveLibrarySelection)
      {
        bInsertingPossible = _libraryBrowser.SelectedDisplayNames.Length > 0;
        bDetailsPossible = _libraryBrowser.SelectedDisplayNames.Length == 1;
      }
      else
      {
        // Inserting a placeholder also needs a name that is valid under IsValidPlaceholderName.
        bInsertingPossible = _defaultLibraryBrowser.SelectedDisplayNames.Length > 0 && AddLibraryWithoutPlaceholderController.IsValidPlaceholderName(_stPlaceholderName);
        bDetailsPossible = _defaultLibraryBrowser.SelectedDisplayNames.Length == 1;
      }
      _modelListener.SetEnabled(EEditorPosition.Ok, bInsertingPossible);
      _modelListener.SetEnabled(EEditorPosition.ShowDetails, bDetailsPossible);
      return bInsertingPossible;
    }

    /// <summary>
    /// A name made only of blanks is rejected. '#' is also rejected because it separates the parts
    /// of the "#placeholder#library" string. A null name would throw.
    /// </summary>
    private static bool IsValidPlaceholderName(string name)
    {
      return name.Trim().Length > 0 && name.IndexOf('#') < 0;
    }

    /// <summary>
    /// Returns the default-version browser for every position other than
    /// LibrarySelectionFixedVersion.
    /// </summary>
    private ILibraryBrowserControl ActiveLibraryBrowser
    {
      get
      {
        return EEditorPosition.LibrarySelectionFixedVersion != _eCurrActiveLibrarySelection
               ? _defaultLibraryBrowser
               : _libraryBrowser;
      }
    }

  } // class AddLibraryWithoutPlaceholderController

} // PELTELOR.ElreVia.LibManEditor.AddManagedLibrary namespace
