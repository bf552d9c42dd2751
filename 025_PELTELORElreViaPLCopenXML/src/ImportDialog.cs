/*
 * Shows a modal window where the user picks which objects from a parsed PLCopenXML file to import
 * and where in the primary project they should go. Initialize must run first: it fills the header
 * labels from the file's file and content headers and binds a checkable tree to a
 * PLCopenXMLImportObjectsModel. OnLoad reads the project's navigator selection and then follows
 * its changes; each change refills the model for the selected nodes, re-expands the tree and
 * refreshes the target label and the OK button. Mouse clicks and the select, deselect and conflict
 * menus only change check states or conflict handling in the model. Callers read the outcome
 * through GetSelectedObjects and SelectedTargetObjectGuid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.PLCopenXML.Properties;

namespace PELTELOR.ElreVia.PLCopenXML;

[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_import_PLCopenXML.htm")]
[AssociatedOnlineHelpTopic("core.plcopenxml.objects.chm::/import_plcopenxml.htm")]
public class ImportDialog : Form
{
    /// <summary>
    /// Navigator selection taken from the primary project in OnLoad and replaced on each selection
    /// change; it stays null until the form has loaded.
    /// </summary>
    private ISVNode[]? _selectedSVNodes;
    /// <summary>
    /// Set only in Initialize, so every handler below expects Initialize to have been called before
    /// the form is shown.
    /// </summary>
    private PLCopenXMLImportObjectsModel _model;
    private IContainer? components;
    private TreeTableView _treeTableView;
    private Button _okButton;
    private Button _cancelButton;
    private Label _productNameLabel;
    private Label _companyURLLabel;
    private Label _companyNameLabel;
    private Label _contentDescriptionLabel;
    private Label _creationDateTimeLabel;
    private Label _productReleaseLabel;
    private Label _productVersionLabel;
    private Label _languageLabel;
    private Label _authorLabel;
    private Label _organizationLabel;
    private Label _nameLabel;
    private Label _versionLabel;
    private Label _modificationDateTimeLabel;
    private TextBox _commentTextBox;
    private Label _targetObjectLabel;
    private Button _deselectButton;
    private Button _selectButton;
    private Label _nothingToInsertLabel;
    private Button _showContentsButton;
    private Button _conflictButton;

    public ImportDialog()
    {
        InitializeComponent();
        // Hooked here in code rather than in InitializeComponent, where the other event handlers
        // are wired.
        _treeTableView.MouseDown += new MouseEventHandler(OnTreeTableViewMouseDown);
    }

    /// <summary>
    /// Missing header values are shown as Resources.NotSpecified instead of an empty label.
    /// </summary>
    internal void Initialize(IPLCopenXMLFile file)
    {
        _companyNameLabel.Text = GetHeaderStringAttribute(file.FileHeader.CompanyName);
        _companyURLLabel.Text = GetHeaderStringAttribute(file.FileHeader.CompanyURL);
        _productNameLabel.Text = GetHeaderStringAttribute(file.FileHeader.ProductName);
        _productVersionLabel.Text = GetHeaderStringAttribute(file.FileHeader.ProductVersion);
        _productReleaseLabel.Text = GetHeaderStringAttribute(file.FileHeader.ProductRelease);
        _creationDateTimeLabel.Text = GetHeaderDateTimeAttribute(file.FileHeader.CreationDateTime);
        _contentDescriptionLabel.Text = GetHeaderStringAttribute(file.FileHeader.ContentDescription);
        _nameLabel.Text = GetHeaderStringAttribute(file.ContentHeader.Name);
        _versionLabel.Text = GetHeaderStringAttribute(file.ContentHeader.Version);
        _modificationDateTimeLabel.Text = GetHeaderDateTimeAttribute(file.ContentHeader.ModificationDateTime);
        _organizationLabel.Text = GetHeaderStringAttribute(file.ContentHeader.Organization);
        _authorLabel.Text = GetHeaderStringAttribute(file.ContentHeader.Author);
        _languageLabel.Text = GetHeaderStringAttribute(file.ContentHeader.Language);
        _commentTextBox.Text = GetHeaderStringAttribute(file.ContentHeader.Comment);

        _model = new PLCopenXMLImportObjectsModel(file, true);
        _treeTableView.Model = _model;
        // The designer sets no header and KeepColumnWidthsAdjusted to true; once the model is
        // bound these override both, split the two columns 50/50 and stop them from shrinking
        // automatically.
        _treeTableView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        _treeTableView.KeepColumnWidthsAdjusted = false;
        _treeTableView.DistributeColumnWidths(50, 50);
        _treeTableView.DoNotShrinkColumnsAutomatically = true;
    }

    /// <summary>
    /// Only null maps to the placeholder; an empty string is returned unchanged and leaves the
    /// label blank.
    /// </summary>
    private static string GetHeaderStringAttribute(string? st)
    {
        if (st == null)
        {
            return Resources.NotSpecified;
        }

        return st;
    }

    private static string GetHeaderDateTimeAttribute(DateTime? dt)
    {
        if (dt == null)
        {
            return Resources.NotSpecified;
        }

        // Long date, one space, then short time, both in the current culture's format.
        return dt.Value.ToLongDateString() + " " + dt.Value.ToShortTimeString();
    }

    /// <summary>
    /// Returns Guid.Empty before load, with nothing selected, or with two or more nodes selected;
    /// only a single selected node gives a target.
    /// </summary>
    internal Guid SelectedTargetObjectGuid
    {
        get
        {
            if (_selectedSVNodes == null || _selectedSVNodes.Length != 1)
            {
                return Guid.Empty;
            }

            return _selectedSVNodes[0].ObjectGuid;
        }
    }

    internal ICollection<IPLCopenXMLImportObject> GetSelectedObjects()
    {
        // Reflects the check states left by the last Refill and the user's later clicks.
        return _model.GetCheckedObjects();
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        CenterToParent();

        // Subscribes first, then captures the current selection and fills the tree, so the first
        // display already matches the navigator.
        APEnvironment.Engine.Projects.PrimaryProject.SelectionChanged += OnNavigatorSelectionChanged;
        _selectedSVNodes = APEnvironment.Engine.Projects.PrimaryProject.SelectedSVNodes;
        UpdateTreeAndControlStates();
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
        base.OnHandleDestroyed(e);

        // Removes the handler so later selection changes in the project no longer reach this
        // closed dialog.
        APEnvironment.Engine.Projects.PrimaryProject.SelectionChanged -= new ProjectChangedEventHandler(OnNavigatorSelectionChanged);
    }

    private void UpdateTreeAndControlStates()
    {
        // Refill rebuilds the model for the current selection, so the tree's contents depend on
        // what is selected in the navigator.
        _model.Refill(_selectedSVNodes);
        _treeTableView.ExpandAll();

        UpdateControlStates();
        // The overlay label appears only when the refilled tree has no nodes at all.
        _nothingToInsertLabel.Visible = _treeTableView.Nodes.Count == 0;
    }

    private void UpdateControlStates()
    {
        // Relies on _selectedSVNodes already being set by OnLoad. Zero nodes shows the root text,
        // one node its full object name, two or more the multiple-selection text.
        switch (_selectedSVNodes!.Length)
        {
            case 0:
                _targetObjectLabel.Text = Resources.RootSelection;
                break;

            case 1:
                _targetObjectLabel.Text = APEnvironment.ObjectMgr.GetFullName(_selectedSVNodes[0].ProjectHandle, _selectedSVNodes[0].ObjectGuid);
                break;

            default:
                _targetObjectLabel.Text = Resources.MultipleSelection;
                break;
        }

        // OK stays disabled until at least one object is checked.
        _okButton.Enabled = _model.GetCheckedObjects().Count > 0;
    }

    private void OnNavigatorSelectionChanged(IProject project)
    {
        _selectedSVNodes = project.SelectedSVNodes;
        UpdateTreeAndControlStates();
    }

    /// <summary>
    /// Hit-tests the row: the first 20 pixels of column 0 toggle its check state, and a click on
    /// the text of column 1 starts editing that cell. Rows whose model node is not a
    /// PLCopenXMLImportObjectNode are ignored.
    /// </summary>
    private void OnTreeTableViewMouseDown(object? sender, MouseEventArgs e)
    {
        TreeTableViewNode? node = _treeTableView.GetNodeAt(e.X, e.Y);

        PLCopenXMLImportObjectNode? importObjectModelNode = _treeTableView.GetModelNode(node) as PLCopenXMLImportObjectNode;
        if (importObjectModelNode != null)
        {
            Rectangle bounds = node!.GetBounds(0, CellBoundsPortion.CellEntire);
            Rectangle rectPM = new Rectangle(bounds.X, bounds.Y, 20, bounds.Height);

            if (rectPM.Contains(e.X, e.Y))
            {
                // The new state comes once from the clicked row, so every affected row ends up
                // with the same value instead of each row flipping on its own.
                bool check = !importObjectModelNode.Checked;
                try
                {
                    _treeTableView.BeginUpdate();

                    importObjectModelNode.Checked = check;

                    // If the clicked row is part of the selection, the same state is applied to
                    // the whole multi-selection; clicking an unselected row changes only that row.
                    if (node.Selected)
                    {
                        foreach (TreeTableViewNode selectedNode in _treeTableView.SelectedNodes)
                        {
                            PLCopenXMLImportObjectNode? checkedModelNode = _treeTableView.GetModelNode(selectedNode) as PLCopenXMLImportObjectNode;
                            if (checkedModelNode != null)
                            {
                                checkedModelNode.Checked = check;
                            }
                        }
                    }

                    UpdateControlStates();
                }
                finally
                {
                    // Sits in finally so that painting resumes even if setting Checked throws.
                    _treeTableView.EndUpdate();
                }
            }
            else
            {
                bounds = node.GetBounds(1, CellBoundsPortion.CellText);
                if (bounds.Contains(e.X, e.Y))
                {
                    node.BeginEdit(1);
                }
            }
        }
    }

    /// <summary>
    /// Builds a new menu on each click. The first item has a null Tag, which stands for all types;
    /// null or empty type names from the model get no item.
    /// </summary>
    private void _selectButton_Click(object sender, EventArgs e)
    {
        ContextMenuStrip contextMenu = new ContextMenuStrip();
        contextMenu.Renderer = new ProfessionalToolStripRenderer();

        ToolStripItem item = contextMenu.Items.Add(Resources.AllObjectTypes);
        item.Tag = null;
        item.Click += new EventHandler(OnSelectMenuItemClick);

        contextMenu.Items.Add("-");
        foreach (string itemText in _model.GetAllObjectTypes())
        {
            if (itemText != null && itemText != string.Empty)
            {
                item = contextMenu.Items.Add(string.Format(Resources.AllOfObjectType, itemText));
                item.Tag = itemText;
                item.Click += new EventHandler(OnSelectMenuItemClick);
            }
        }

        // Opens the menu just below the button's lower-left corner.
        contextMenu.Show(_selectButton, new Point(0, _selectButton.Height));
    }

    /// <summary>
    /// Same as the select menu, but its items clear check marks.
    /// </summary>
    private void _deselectButton_Click(object sender, EventArgs e)
    {
        ContextMenuStrip contextMenu = new ContextMenuStrip();
        contextMenu.Renderer = new ProfessionalToolStripRenderer();

        ToolStripItem item = contextMenu.Items.Add(Resources.AllObjectTypes);
        item.Tag = null;
        item.Click += new EventHandler(OnDeselectMenuItemClick);

        contextMenu.Items.Add("-");
        foreach (string itemText in _model.GetAllObjectTypes())
        {
            if (itemText != null && itemText != string.Empty)
            {
                item = contextMenu.Items.Add(string.Format(Resources.AllOfObjectType, itemText));
                item.Tag = itemText;
                item.Click += new EventHandler(OnDeselectMenuItemClick);
            }
        }

        contextMenu.Show(_deselectButton, new Point(0, _deselectButton.Height));
    }

    /// <summary>
    /// A null Tag passes null to SetCheck, meaning the first "all object types" item. The wait
    /// cursor and BeginUpdate are undone in finally.
    /// </summary>
    private void OnSelectMenuItemClick(object? sender, EventArgs e)
    {
        try
        {
            _treeTableView.BeginUpdate();
            Cursor = Cursors.WaitCursor;

            ToolStripItem? item = sender as ToolStripItem;
            string? objectType = (item == null) ? null : item.Tag as string;
            _model.SetCheck(objectType, true);
            // Re-evaluates the OK button after many check states may have changed at once.
            UpdateControlStates();
        }
        finally
        {
            _treeTableView.EndUpdate();
            Cursor = Cursors.Default;
        }
    }

    private void OnDeselectMenuItemClick(object? sender, EventArgs e)
    {
        try
        {
            _treeTableView.BeginUpdate();
            Cursor = Cursors.WaitCursor;

            ToolStripItem? item = sender as ToolStripItem;
            string? objectType = (item == null) ? null : item.Tag as string;
            // Same as the select handler, but it clears checks.
            _model.SetCheck(objectType, false);
            UpdateControlStates();
        }
        finally
        {
            _treeTableView.EndUpdate();
            Cursor = Cursors.Default;
        }
    }

    private void OnShowContentsButtonClick(object sender, EventArgs e)
    {
        // Opens a second modal dialog over this one for the same file the model was built from.
        ShowContentsDialog dlg = new ShowContentsDialog();
        dlg.Initialize(_model.File);
        dlg.ShowDialog(this);
    }

    /// <summary>
    /// Each item's Tag carries the ConflictResolve value that its click handler passes to the
    /// model.
    /// </summary>
    private void OnConflictButton_Click(object sender, EventArgs e)
    {
        ContextMenuStrip contextMenu = new ContextMenuStrip();
        contextMenu.Renderer = new ProfessionalToolStripRenderer();

        ToolStripItem item = contextMenu.Items.Add(Resources.ResolveConflict_ReplaceAll);
        item.Tag = ConflictResolve.Replace;
        item.Click += new EventHandler(OnConflictButtonMenuItemClick);

        item = contextMenu.Items.Add(Resources.ResolveConflict_CopyAll);
        item.Tag = ConflictResolve.Rename;
        item.Click += new EventHandler(OnConflictButtonMenuItemClick);

        item = contextMenu.Items.Add(Resources.ResolveConflict_SkipAll);
        item.Tag = ConflictResolve.Skip;
        item.Click += new EventHandler(OnConflictButtonMenuItemClick);

        contextMenu.Show(_conflictButton, new Point(0, _conflictButton.Height));
    }

    private void OnConflictButtonMenuItemClick(object? sender, EventArgs e)
    {
        try
        {
            _treeTableView.BeginUpdate();
            Cursor = Cursors.WaitCursor;

            // Any failure, such as a sender that is not a ToolStripMenuItem, is swallowed by the
            // empty catch; the earlier conflict settings then stay unchanged.
            ToolStripMenuItem item = (ToolStripMenuItem)sender!;
            _model.SetConflictResolution((ConflictResolve)item.Tag!);
        }
        catch
        {
        }
        finally
        {
            _treeTableView.EndUpdate();
            Cursor = Cursors.Default;
        }
    }

    /// <summary>
    /// Disposes the designer component container before the base form cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds two tabs: the tree with the target label, and the two header group boxes. Text,
    /// position and size come from the resource file. OK and Cancel close the modal dialog through
    /// their DialogResult and the AcceptButton/CancelButton settings, without click handlers.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(ImportDialog));

        TabControl tabControl1 = new TabControl();
        TabPage tabPage1 = new TabPage();
        _nothingToInsertLabel = new Label();
        _targetObjectLabel = new Label();
        Label label19 = new Label();
        _treeTableView = new TreeTableView();
        Label label3 = new Label();
        Label label2 = new Label();
        Label label1 = new Label();
        TabPage tabPage2 = new TabPage();
        GroupBox groupBox2 = new GroupBox();
        _commentTextBox = new TextBox();
        _languageLabel = new Label();
        _authorLabel = new Label();
        _organizationLabel = new Label();
        _nameLabel = new Label();
        _versionLabel = new Label();
        _modificationDateTimeLabel = new Label();
        Label label18 = new Label();
        Label label17 = new Label();
        Label label16 = new Label();
        Label label15 = new Label();
        Label label14 = new Label();
        Label label13 = new Label();
        Label label12 = new Label();
        GroupBox groupBox1 = new GroupBox();
        _creationDateTimeLabel = new Label();
        _productReleaseLabel = new Label();
        _productVersionLabel = new Label();
        _productNameLabel = new Label();
        _companyURLLabel = new Label();
        _companyNameLabel = new Label();
        _contentDescriptionLabel = new Label();
        Label label11 = new Label();
        Label label10 = new Label();
        Label label9 = new Label();
        Label label8 = new Label();
        Label label7 = new Label();
        Label label6 = new Label();
        Label label5 = new Label();
        _okButton = new Button();
        _cancelButton = new Button();
        _deselectButton = new Button();
        _selectButton = new Button();
        _showContentsButton = new Button();
        _conflictButton = new Button();
        tabControl1.SuspendLayout();
        tabPage1.SuspendLayout();
        tabPage2.SuspendLayout();
        groupBox2.SuspendLayout();
        groupBox1.SuspendLayout();
        SuspendLayout();
        // 
        // tabControl1
        // 
        resources.ApplyResources(tabControl1, "tabControl1");
        tabControl1.Controls.Add(tabPage1);
        tabControl1.Controls.Add(tabPage2);
        tabControl1.Name = "tabControl1";
        tabControl1.SelectedIndex = 0;
        // 
        // tabPage1
        // 
        tabPage1.Controls.Add(_nothingToInsertLabel);
        tabPage1.Controls.Add(_targetObjectLabel);
        tabPage1.Controls.Add(label19);
        tabPage1.Controls.Add(_treeTableView);
        tabPage1.Controls.Add(label3);
        tabPage1.Controls.Add(label2);
        tabPage1.Controls.Add(label1);
        resources.ApplyResources(tabPage1, "tabPage1");
        tabPage1.Name = "tabPage1";
        tabPage1.UseVisualStyleBackColor = true;
        // 
        // _nothingToInsertLabel
        // 
        resources.ApplyResources(_nothingToInsertLabel, "_nothingToInsertLabel");
        _nothingToInsertLabel.BackColor = SystemColors.Window;
        _nothingToInsertLabel.BorderStyle = BorderStyle.FixedSingle;
        _nothingToInsertLabel.Name = "_nothingToInsertLabel";
        // 
        // _targetObjectLabel
        // 
        resources.ApplyResources(_targetObjectLabel, "_targetObjectLabel");
        _targetObjectLabel.Name = "_targetObjectLabel";
        // 
        // label19
        // 
        resources.ApplyResources(label19, "label19");
        label19.Name = "label19";
        // 
        // _treeTableView
        // 
        _treeTableView.AllowColumnReorder = false;
        resources.ApplyResources(_treeTableView, "_treeTableView");
        _treeTableView.AutoRestoreSelection = false;
        _treeTableView.BackColor = Color.White;
        _treeTableView.BorderStyle = BorderStyle.Fixed3D;
        _treeTableView.DoNotShrinkColumnsAutomatically = false;
        _treeTableView.ForceFocusOnClick = false;
        _treeTableView.GridLines = false;
        _treeTableView.HeaderStyle = ColumnHeaderStyle.None;
        _treeTableView.HideSelection = false;
        _treeTableView.ImmediateEdit = false;
        _treeTableView.Indent = 20;
        _treeTableView.KeepColumnWidthsAdjusted = true;
        _treeTableView.Model = null;
        _treeTableView.MultiSelect = true;
        _treeTableView.Name = "_treeTableView";
        _treeTableView.NoSearchStrings = false;
        _treeTableView.OnlyWhenFocused = false;
        _treeTableView.OpenEditOnDblClk = false;
        _treeTableView.ReadOnly = false;
        _treeTableView.Scrollable = true;
        _treeTableView.ShowLines = true;
        _treeTableView.ShowPlusMinus = true;
        _treeTableView.ShowRootLines = true;
        _treeTableView.ToggleOnDblClk = false;
        // 
        // label3
        // 
        resources.ApplyResources(label3, "label3");
        label3.Name = "label3";
        // 
        // label2
        // 
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // tabPage2
        // 
        tabPage2.Controls.Add(groupBox2);
        tabPage2.Controls.Add(groupBox1);
        resources.ApplyResources(tabPage2, "tabPage2");
        tabPage2.Name = "tabPage2";
        tabPage2.UseVisualStyleBackColor = true;
        // 
        // groupBox2
        // 
        resources.ApplyResources(groupBox2, "groupBox2");
        groupBox2.Controls.Add(_commentTextBox);
        groupBox2.Controls.Add(_languageLabel);
        groupBox2.Controls.Add(_authorLabel);
        groupBox2.Controls.Add(_organizationLabel);
        groupBox2.Controls.Add(_nameLabel);
        groupBox2.Controls.Add(_versionLabel);
        groupBox2.Controls.Add(_modificationDateTimeLabel);
        groupBox2.Controls.Add(label18);
        groupBox2.Controls.Add(label17);
        groupBox2.Controls.Add(label16);
        groupBox2.Controls.Add(label15);
        groupBox2.Controls.Add(label14);
        groupBox2.Controls.Add(label13);
        groupBox2.Controls.Add(label12);
        groupBox2.Name = "groupBox2";
        groupBox2.TabStop = false;
        // 
        // _commentTextBox
        // 
        resources.ApplyResources(_commentTextBox, "_commentTextBox");
        _commentTextBox.Name = "_commentTextBox";
        _commentTextBox.ReadOnly = true;
        // 
        // _languageLabel
        // 
        resources.ApplyResources(_languageLabel, "_languageLabel");
        _languageLabel.Name = "_languageLabel";
        // 
        // _authorLabel
        // 
        resources.ApplyResources(_authorLabel, "_authorLabel");
        _authorLabel.Name = "_authorLabel";
        // 
        // _organizationLabel
        // 
        resources.ApplyResources(_organizationLabel, "_organizationLabel");
        _organizationLabel.Name = "_organizationLabel";
        // 
        // _nameLabel
        // 
        resources.ApplyResources(_nameLabel, "_nameLabel");
        _nameLabel.Name = "_nameLabel";
        // 
        // _versionLabel
        // 
        resources.ApplyResources(_versionLabel, "_versionLabel");
        _versionLabel.Name = "_versionLabel";
        // 
        // _modificationDateTimeLabel
        // 
        resources.ApplyResources(_modificationDateTimeLabel, "_modificationDateTimeLabel");
        _modificationDateTimeLabel.Name = "_modificationDateTimeLabel";
        // 
        // label18
        // 
        resources.ApplyResources(label18, "label18");
        label18.Name = "label18";
        // 
        // label17
        // 
        resources.ApplyResources(label17, "label17");
        label17.Name = "label17";
        // 
        // label16
        // 
        resources.ApplyResources(label16, "label16");
        label16.Name = "label16";
        // 
        // label15
        // 
        resources.ApplyResources(label15, "label15");
        label15.Name = "label15";
        // 
        // label14
        // 
        resources.ApplyResources(label14, "label14");
        label14.Name = "label14";
        // 
        // label13
        // 
        resources.ApplyResources(label13, "label13");
        label13.Name = "label13";
        // 
        // label12
        // 
        resources.ApplyResources(label12, "label12");
        label12.Name = "label12";
        // 
        // groupBox1
        // 
        resources.ApplyResources(groupBox1, "groupBox1");
        groupBox1.Controls.Add(_creationDateTimeLabel);
        groupBox1.Controls.Add(_productReleaseLabel);
        groupBox1.Controls.Add(_productVersionLabel);
        groupBox1.Controls.Add(_productNameLabel);
        groupBox1.Controls.Add(_companyURLLabel);
        groupBox1.Controls.Add(_companyNameLabel);
        groupBox1.Controls.Add(_contentDescriptionLabel);
        groupBox1.Controls.Add(label11);
        groupBox1.Controls.Add(label10);
        groupBox1.Controls.Add(label9);
        groupBox1.Controls.Add(label8);
        groupBox1.Controls.Add(label7);
        groupBox1.Controls.Add(label6);
        groupBox1.Controls.Add(label5);
        groupBox1.Name = "groupBox1";
        groupBox1.TabStop = false;
        // 
        // _creationDateTimeLabel
        // 
        resources.ApplyResources(_creationDateTimeLabel, "_creationDateTimeLabel");
        _creationDateTimeLabel.Name = "_creationDateTimeLabel";
        // 
        // _productReleaseLabel
        // 
        resources.ApplyResources(_productReleaseLabel, "_productReleaseLabel");
        _productReleaseLabel.Name = "_productReleaseLabel";
        // 
        // _productVersionLabel
        // 
        resources.ApplyResources(_productVersionLabel, "_productVersionLabel");
        _productVersionLabel.Name = "_productVersionLabel";
        // 
        // _productNameLabel
        // 
        resources.ApplyResources(_productNameLabel, "_productNameLabel");
        _productNameLabel.Name = "_productNameLabel";
        // 
        // _companyURLLabel
        // 
        resources.ApplyResources(_companyURLLabel, "_companyURLLabel");
        _companyURLLabel.Name = "_companyURLLabel";
        // 
        // _companyNameLabel
        // 
        resources.ApplyResources(_companyNameLabel, "_companyNameLabel");
        _companyNameLabel.Name = "_companyNameLabel";
        // 
        // _contentDescriptionLabel
        // 
        resources.ApplyResources(_contentDescriptionLabel, "_contentDescriptionLabel");
        _contentDescriptionLabel.Name = "_contentDescriptionLabel";
        // 
        // label11
        // 
        resources.ApplyResources(label11, "label11");
        label11.Name = "label11";
        // 
        // label10
        // 
        resources.ApplyResources(label10, "label10");
        label10.Name = "label10";
        // 
        // label9
        // 
        resources.ApplyResources(label9, "label9");
        label9.Name = "label9";
        // 
        // label8
        // 
        resources.ApplyResources(label8, "label8");
        label8.Name = "label8";
        // 
        // label7
        // 
        resources.ApplyResources(label7, "label7");
        label7.Name = "label7";
        // 
        // label6
        // 
        resources.ApplyResources(label6, "label6");
        label6.Name = "label6";
        // 
        // label5
        // 
        resources.ApplyResources(label5, "label5");
        label5.Name = "label5";
        // 
        // _okButton
        // 
        resources.ApplyResources(_okButton, "_okButton");
        _okButton.DialogResult = DialogResult.OK;
        _okButton.Name = "_okButton";
        _okButton.UseVisualStyleBackColor = true;
        // 
        // _cancelButton
        // 
        resources.ApplyResources(_cancelButton, "_cancelButton");
        _cancelButton.DialogResult = DialogResult.Cancel;
        _cancelButton.Name = "_cancelButton";
        _cancelButton.UseVisualStyleBackColor = true;
        // 
        // _deselectButton
        // 
        resources.ApplyResources(_deselectButton, "_deselectButton");
        _deselectButton.Name = "_deselectButton";
        _deselectButton.UseVisualStyleBackColor = true;
        _deselectButton.Click += _deselectButton_Click;
        // 
        // _selectButton
        // 
        resources.ApplyResources(_selectButton, "_selectButton");
        _selectButton.Name = "_selectButton";
        _selectButton.UseVisualStyleBackColor = true;
        _selectButton.Click += _selectButton_Click;
        // 
        // _showContentsButton
        // 
        resources.ApplyResources(_showContentsButton, "_showContentsButton");
        _showContentsButton.Name = "_showContentsButton";
        _showContentsButton.UseVisualStyleBackColor = true;
        _showContentsButton.Click += OnShowContentsButtonClick;
        // 
        // _conflictButton
        // 
        resources.ApplyResources(_conflictButton, "_conflictButton");
        _conflictButton.Name = "_conflictButton";
        _conflictButton.UseVisualStyleBackColor = true;
        _conflictButton.Click += OnConflictButton_Click;
        // 
        // ImportDialog
        // 
        AcceptButton = _okButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = _cancelButton;
        Controls.Add(_conflictButton);
        Controls.Add(_showContentsButton);
        Controls.Add(_deselectButton);
        Controls.Add(_selectButton);
        Controls.Add(tabControl1);
        Controls.Add(_cancelButton);
        Controls.Add(_okButton);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ImportDialog";
        ShowIcon = false;
        ShowInTaskbar = false;
        tabControl1.ResumeLayout(false);
        tabPage1.ResumeLayout(false);
        tabPage1.PerformLayout();
        tabPage2.ResumeLayout(false);
        groupBox2.ResumeLayout(false);
        groupBox2.PerformLayout();
        groupBox1.ResumeLayout(false);
        groupBox1.PerformLayout();
        ResumeLayout(false);
    }
}
