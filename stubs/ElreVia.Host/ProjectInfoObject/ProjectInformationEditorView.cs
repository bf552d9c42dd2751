// Stand-in for the IDE's project information editor: a table of the values of the project
// information (Title, Company and Version first, then the others it holds). An edited value is
// written back to the object through the object manager (ProjectInformationObject.ParseValue).
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.ProjectInfoObject
{
    public class ProjectInformationEditorView : IEditorView, IEditor
    {
        private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, RowHeadersVisible = false };

        public ProjectInformationEditorView(int nProjectHandle, Guid objectGuid)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
            _grid.Columns.Add("Name", "Name");
            _grid.Columns.Add("Value", "Value");
            var info = (IProjectInfoObject)GetObjectToRead().Object;
            foreach (string stName in new[] { "Title", "Company", "Version" }.Union(info.GetValueNames()))
                _grid.Rows.Add(stName, info.GetValue(stName)?.ToString());
            _grid.CellValueChanged += (s, e) =>
            {
                DataGridViewRow row = _grid.Rows[e.RowIndex];
                if (row.Cells[0].Value is string stName && stName.Length > 0)
                    SetValue(stName, row.Cells[1].Value as string ?? string.Empty);
            };
        }

        private static IObjectManager ObjectManager => (IObjectManager)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, false);

        /// <summary>Writes the value, given as text, to the project information.</summary>
        private void SetValue(string stName, string stText)
        {
            IMetaObject mo = ObjectManager.GetObjectToModify(ProjectHandle, ObjectGuid);
            ((IProjectInfoObject)mo.Object).SetValue(stName, ProjectInformationObject.ParseValue(stName, stText));
            ObjectManager.SetObject(mo, true, this);
        }

        public int ProjectHandle { get; }

        public Guid ObjectGuid { get; }

        public IMetaObject GetObjectToRead() => ObjectManager.GetObjectToRead(ProjectHandle, ObjectGuid);

        public void Save(bool bCommit)
        {
        }

        public IEditor Editor => this;

        public Control Control => _grid;

        public Control[] Panes => new Control[0];

        public string Caption => "Project Information";

        public string Description => Caption;

        public Icon SmallIcon => null;

        public Icon LargeIcon => null;

        public DockingPosition DefaultDockingPosition => DockingPosition.Document;

        public DockingPosition PossibleDockingPositions => DockingPosition.Document | DockingPosition.Float;

        public bool CanExecuteStandardCommand(Guid commandGuid) => false;

        public void ExecuteStandardCommand(Guid commandGuid)
        {
        }

        public void GetSelection(out long nPosition, out int nLength)
        {
            nPosition = 0;
            nLength = 0;
        }

        public void Select(long nPosition, int nLength)
        {
        }

        public int ComparePositions(long nPosition1, long nPosition2) => nPosition1.CompareTo(nPosition2);
    }
}
