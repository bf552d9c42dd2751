/*
 * Declares callbacks for initializing, saving, checking for a newer version with an
 * automatic-update flag, and updating all items to the newest version, which returns a
 * string-to-string dictionary.
 */
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LibManEditor.Placeholder.RequiredLibraries {
    internal interface ITooOldPlaceholderResolutionsViewListener {
        bool NewVersionAvailable(bool bAutomaticUpdate);

        void Initialize();

        void Save();

        Dictionary<string, string> SetAllItemsToNewestVersion();
    }
}
