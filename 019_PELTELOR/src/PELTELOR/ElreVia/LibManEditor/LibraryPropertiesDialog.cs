/*
 * Edits one library manager item's namespace and six reference flags. The constructor fills the
 * text box and check boxes from the item through ExtendedLibManItemAttributes.CreateFromItem. Once
 * the dialog closes, the caller reads Namespace and Attributes back from the controls. Nothing is
 * written to the item here; applying the values is left to the caller.
 */
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The properties of a library or placeholder of the library manager: its namespace and how
    /// the library is referenced (the extended attributes).
    /// </summary>
    internal class LibraryPropertiesDialog : Form
    {
        /// <summary>
        /// Each check box stands for one flag of ExtendedLibManItemAttributes, and each is paired
        /// by name in the constructor and in Attributes.
        /// </summary>
        private readonly TextBox _namespaceBox = new TextBox { Width = 300 };
        private readonly CheckBox _optionalBox = new CheckBox { Text = Strings.AttributeOptional, AutoSize = true };
        private readonly CheckBox _qualifiedOnlyBox = new CheckBox { Text = Strings.AttributeQualifiedOnly, AutoSize = true };
        private readonly CheckBox _linkAllContentBox = new CheckBox { Text = Strings.AttributeLinkAllContent, AutoSize = true };
        private readonly CheckBox _systemLibraryBox = new CheckBox { Text = Strings.AttributeSystemLibrary, AutoSize = true };
        private readonly CheckBox _hideBox = new CheckBox { Text = Strings.AttributeHideWhenReferencedAsDependency, AutoSize = true };
        private readonly CheckBox _publishBox = new CheckBox { Text = Strings.AttributePublishSymbolsInContainer, AutoSize = true };

        internal LibraryPropertiesDialog(ILibManItem item)
        {
            // The item is dereferenced here and below, so it must not be null.
            Text = Strings.PropertiesDialogCaption + " - " + item.Name;
            Size = new Size(440, 330);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            // The fields run top-down in the order added: the namespace label and box, then the
            // six flags.
            var fields = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(8) };
            fields.Controls.AddRange(new Control[] { new Label { Text = Strings.ColumnNamespace, AutoSize = true }, _namespaceBox,
                _optionalBox, _qualifiedOnlyBox, _linkAllContentBox, _systemLibraryBox, _hideBox, _publishBox });
            var ok = new Button { Text = Strings.OK, DialogResult = DialogResult.OK, AutoSize = true };
            var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, AutoSize = true };
            // Right-to-left flow puts the first control added, Cancel, at the right edge, with OK
            // to its left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            // The fill panel is added before the bottom-docked buttons, so the buttons are laid
            // out first and never cover the fields.
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            _namespaceBox.Text = item.Namespace;
            // The flags are read from the item once, and later changes to the item are not shown.
            ExtendedLibManItemAttributes attributes = ExtendedLibManItemAttributes.CreateFromItem(item);
            _optionalBox.Checked = attributes.Optional;
            _qualifiedOnlyBox.Checked = attributes.QualifiedOnly;
            _linkAllContentBox.Checked = attributes.LinkAllContent;
            _systemLibraryBox.Checked = attributes.SystemLibrary;
            _hideBox.Checked = attributes.HideWhenReferencedAsDependency;
            _publishBox.Checked = attributes.PublishSymbolsInContainer;
        }

        /// <summary>
        /// The namespace entered; empty keeps the one the item has.
        /// </summary>
        internal string Namespace => _namespaceBox.Text.Trim();

        /// <summary>
        /// Builds a new attributes object on every read, taking only the six flags from the current
        /// check box states. It does not hand back the instance read in the constructor, so a read
        /// taken before the dialog closes can differ from one taken after.
        /// </summary>
        internal ExtendedLibManItemAttributes Attributes => new ExtendedLibManItemAttributes
        {
            Optional = _optionalBox.Checked,
            QualifiedOnly = _qualifiedOnlyBox.Checked,
            LinkAllContent = _linkAllContentBox.Checked,
            SystemLibrary = _systemLibraryBox.Checked,
            HideWhenReferencedAsDependency = _hideBox.Checked,
            PublishSymbolsInContainer = _publishBox.Checked
        };
    }
}
