/*
 * Initialize takes the same arguments as ILibraryBrowserControl.Initialize. The other members
 * notify that the presentation layer was destroyed or that grouping, expert mode, company or
 * repository filter changed.
 */
using System;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.BrowserControl
{
	internal interface ILibraryBrowserViewListener
	{
		void Initialize(
			bool bInsertMode,
			bool bEnableSimpleMode,
			Guid persistencyKey,
			LibraryBrowserFilterCallback filterCallback,
			LibraryBrowserBlacklistCallback blacklistCallback);

		void PresentationLayerDestroyed();

		void GroupByCategoryChanged(bool bGroupByCategory);

		void ExpertModeChanged(bool bExpertMode);

		void CompanyChanged(string stCompany, int iSelectedIndex);

		void RepositoryFilterChanged(IManagedLibraryRepository repositoryFilter);
	}
}
