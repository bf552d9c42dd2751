using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.PlaceholdersDialog
{
    /// <summary>
    /// The placeholders of a library manager and how they resolve (redirection of the library
    /// manager, library profile, default resolution; beside it what the device's placeholder
    /// settings say). Edited redirections are handed to the consumer as one change.
    /// </summary>
    internal class PlaceholderController : IPlaceholderViewListener
    {
        private readonly IPlaceholderModelListener _modelListener;
        private IPlaceholderDialogConsumer _consumer;
        private PlaceholderModel2 _model;

        internal PlaceholderController(IPlaceholderModelListener modelListener)
        {
            _modelListener = modelListener;
        }

        public void Initialize(ILibManObject5 lmo, IPlaceholderDialogConsumer placeholderDialogConsumer)
        {
            _consumer = placeholderDialogConsumer;
            _model = new PlaceholderModel2();
            IMetaObject mo = lmo.MetaObject;
            IMetaObjectStub device = Common.GetParentDeviceObject(mo.ProjectHandle, mo.ObjectGuid);
            IDeviceIdentification deviceId = device != null ? Common.GetDeviceIdentification(device) : null;
            ITargetSettings ts = deviceId != null ? APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(deviceId) : null;
            var deviceResolution = new PELTELOR.ElreVia.LibManObject.PlaceholderResolution();
            IPlaceholderRedirection redirection = lmo.PlaceholderRedirection;

            var placeholders = lmo.GetAllLibraries(true).OfType<IPlaceholderLibManItem>().GroupBy(p => p.PlaceholderName, StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToList();
            var names = placeholders.Select(p => p.PlaceholderName).Union(redirection.GetRedirectedPlaceholderNames(), StringComparer.OrdinalIgnoreCase);
            foreach (string stName in names.OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
            {
                IPlaceholderLibManItem placeholder = placeholders.FirstOrDefault(p => string.Equals(p.PlaceholderName, stName, StringComparison.OrdinalIgnoreCase));
                Guid resolverGuid = (placeholder as IPlaceholderLibManItem2)?.ResolverGuid ?? Guid.Empty;
                string stResolution = APEnvironment.LibraryLoader.ResolvePlaceholderLibrary(mo.ProjectHandle, mo.ParentObjectGuid, stName, placeholder?.DefaultResolution,
                    true, resolverGuid, out string stResolutionInfo, out _);
                _model.AddNode(new PlaceholderModel2.PlaceholderNode(stName, placeholder?.DefaultResolution, deviceResolution.ResolvePlaceholder(ts, stName),
                    redirection.GetRedirectedPlaceholderResolution(stName), stResolution, stResolutionInfo)
                {
                    DevicePlaceholder = APEnvironment.LibraryLoader.IsDevicePlaceholder(mo.ProjectHandle, mo.ObjectGuid, stName, resolverGuid)
                });
            }
            _modelListener.SetTableModel(_model);
            _modelListener.SetEnabled(EEditorPosition.Update, _model.Nodes.Any(n => NewestForUnresolved(n) != null));
        }

        /// <summary>
        /// For a placeholder that the device does not resolve and whose library is not installed:
        /// the newest installed version of that library, else null.
        /// </summary>
        private static string NewestForUnresolved(PlaceholderModel2.PlaceholderNode node)
        {
            string stLibrary = node.NewRedirection ?? node.Resolution ?? node.DefaultResolution;
            if (node.DevicePlaceholder || stLibrary == null || APEnvironment.ManagedLibraryMgr.FindLibrary(stLibrary, out _) != null)
                return null;
            return Common.FindNewestLibrary(stLibrary)?.DisplayName;
        }

        /// <summary>
        /// Each unresolved placeholder that is not the device's is redirected to the newest installed
        /// version of its library.
        /// </summary>
        public void UpdateUnresolvedUnboundPlaceholder()
        {
            foreach (PlaceholderModel2.PlaceholderNode node in _model.Nodes)
            {
                string stNewest = NewestForUnresolved(node);
                if (stNewest != null)
                    node.NewRedirection = stNewest;
            }
            _model.Changed();
            _modelListener.SetEnabled(EEditorPosition.Update, false);
        }

        /// <summary>
        /// The changed redirections go to the consumer as one change; a redirection that is no
        /// library's display name is refused and the dialog stays open.
        /// </summary>
        public void ApplyChanges(out DialogResult dialogResult)
        {
            PlaceholderModel2.PlaceholderNode[] changed = _model.Nodes.Where(n => n.Changed).ToArray();
            PlaceholderModel2.PlaceholderNode invalid = changed.FirstOrDefault(n => n.NewRedirection != null && !Common.ParseDisplayName(n.NewRedirection, out _, out _, out _));
            if (invalid != null)
            {
                APEnvironment.MessageService.Error(string.Format(Strings.InvalidPlaceholderResolution, invalid.NewRedirection, invalid.PlaceholderName));
                dialogResult = DialogResult.None;
                return;
            }
            if (changed.Length > 0)
            {
                _consumer.ModifyPlaceholderRedirection((lmo, redirection) =>
                {
                    foreach (PlaceholderModel2.PlaceholderNode node in changed)
                        redirection.SetRedirectedPlaceholderResolution(node.PlaceholderName, node.NewRedirection);
                    return true;
                });
            }
            dialogResult = DialogResult.OK;
        }
    }
}
