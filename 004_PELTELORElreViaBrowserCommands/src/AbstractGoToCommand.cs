namespace PELTELOR.ElreVia.BrowserCommands
{
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.LanguageModel;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Core.Online;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// The common part of the "go to" browse commands: the selection (expression, object,
    /// precompile context and online instance path) from the browser command helper, the active
    /// application and its online state.
    /// </summary>
    public abstract class AbstractGoToCommand
    {
        private static readonly Guid GUID_BROWSECOMMANDCATEGORY = new Guid("{8DDBE3C7-5A1F-4C0B-A8B2-0F6B1D3E5C72}");

        public virtual string Description
        {
            get { return string.Empty; }
        }

        public virtual string ToolTipText
        {
            get { return Description; }
        }

        public virtual Icon SmallIcon
        {
            get { return null; }
        }

        public virtual Icon LargeIcon
        {
            get { return SmallIcon; }
        }

        public virtual Guid Category
        {
            get { return GUID_BROWSECOMMANDCATEGORY; }
        }

        public virtual bool Enabled
        {
            get { return CurrentSelectionIsValid(); }
        }

        public virtual bool IsVisible(bool bContextMenu)
        {
            return true;
        }

        public virtual string[] CreateBatchArguments()
        {
            return new string[0];
        }

        public virtual void AddedToUI()
        {
        }

        public virtual void RemovedFromUI()
        {
        }

        /// <summary>
        /// The active application of the primary project.
        /// </summary>
        protected Guid ActiveApplication
        {
            get
            {
                IProject project = APEnvironment.Engine.Projects.PrimaryProject;
                return project == null ? Guid.Empty : project.ActiveApplication;
            }
        }

        protected bool ApplicationIsOnline()
        {
            Guid app = ActiveApplication;
            if (app == Guid.Empty)
                return false;
            IOnlineApplication onlineApp = APEnvironment.OnlineMgr.GetApplication(app);
            return onlineApp != null && onlineApp.IsLoggedIn;
        }

        /// <summary>
        /// The first part of online instance paths: the device and the application, e.g.
        /// "Device.Application" (a PLC logic object between them is left out).
        /// </summary>
        protected string QualifiedApplicationName
        {
            get
            {
                IProject project = APEnvironment.Engine.Projects.PrimaryProject;
                Guid guid = ActiveApplication;
                if (project == null || guid == Guid.Empty)
                    return string.Empty;
                var names = new List<string>();
                while (guid != Guid.Empty)
                {
                    IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(project.Handle, guid);
                    if (!typeof(PlcLogicObject.IPlcLogicObject).IsAssignableFrom(mos.ObjectType))
                        names.Insert(0, mos.Name);
                    guid = mos.ParentObjectGuid;
                }
                return string.Join(".", names);
            }
        }

        protected void GetSelection(out IExpression6 primarySelection, out string stSelectedObjectInstancePath, out Guid objectGuid, out IPreCompileContext preCompRefContext)
        {
            GetSelection(out primarySelection, out stSelectedObjectInstancePath, out objectGuid, out preCompRefContext, out string _);
        }

        /// <summary>
        /// The selection of the editor (or target) in front: the expression, its text, the object,
        /// the precompile context and, in an online editor, the complete instance path.
        /// </summary>
        protected void GetSelection(out IExpression6 primarySelection, out string stSelectedObjectInstancePath, out Guid objectGuid, out IPreCompileContext preCompRefContext, out string stLastCompleteInstancePath)
        {
            stLastCompleteInstancePath = null;
            IBrowserCommandHelper3 helper = APEnvironment.BrowserCommandHelper;
            if (helper is IBrowserCommandHelper4 helper4)
            {
                helper4.GetCurrentSelectionWithInstancePath(WhatToFind.PreferredExpression, out primarySelection, out stSelectedObjectInstancePath, out objectGuid, out preCompRefContext, out stLastCompleteInstancePath);
            }
            else
            {
                helper.GetCurrentSelection(WhatToFind.PreferredExpression, out primarySelection, out stSelectedObjectInstancePath, out objectGuid, out preCompRefContext);
            }
        }

        protected virtual void OnOnlineVarRefTempVarChanged(IOnlineVarRef onlineVarRef)
        {
        }

        protected virtual bool CurrentSelectionIsValid()
        {
            GetSelection(out IExpression6 _, out string stExpression, out Guid objectGuid, out IPreCompileContext pcc);
            return !string.IsNullOrEmpty(stExpression) && objectGuid != Guid.Empty && pcc != null;
        }
    }
}
