using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// Factory class for ILibManObject diff.
    /// It is registered as a component (See componentscfg.xml).
    /// </summary>
    [TypeGuid("{36704421-46FA-44ad-917C-C3F8DBFA580A}")]
    public class LibManDiffViewerFactory : IEmbeddedDiffViewerFactory
    {
        /// <summary>
        /// Returns true if the objects of the type <paramref name="objectType"/> can be compared
        /// </summary>
        /// <param name="objectType">Concrete type of the objects to compare</param>
        /// <param name="embeddedObjectTypes">Types of embedded objects which are contained by the object</param>
        /// <returns></returns>
        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
        {
            // Only library manager objects without embedded objects are accepted, which matches
            // the object comparer.
            return objectType != null && typeof(ILibManObject).IsAssignableFrom(objectType) && (embeddedObjectTypes == null || embeddedObjectTypes.Length == 0);
        }

        /// <summary>
        /// Creates a diff viewer showing the differences between two library manager objects
        /// </summary>
        /// <param name="nLeftProjectHandle">Project handle for the left object</param>
        /// <param name="leftObjectGuid">Guid of the left object</param>
        /// <param name="nRightProjectHandle">Project handle for the right object</param>
        /// <param name="rightObjectGuid">Guid of the right object</param>
        /// <param name="bIgnoreWhitespace">Enables ignoring Whitespace</param>
        /// <param name="bIgnoreComments">Enables ignoring Comments</param>
        /// <param name="bIgnoreProperties">Enables ignoring Textual properties (e.g. comment variables)</param>
        /// <param name="stLeftLabel">Label for the left object in the diff viewer</param>
        /// <param name="stRightLabel">Label for the right object in the diff viewer</param>
        /// <returns>Diff viewer</returns>
        public IEmbeddedDiffViewer Create(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel)
        {
            // The content provider holds only handles and guids, so the objects are read later
            // from their projects.
            LibManDiffContentProvider contentProvider = new LibManDiffContentProvider(nLeftProjectHandle, leftObjectGuid, nRightProjectHandle, rightObjectGuid, APEnvironment.CreateDiffModificationsTable());

            IDiffGenericViewer viewer = APEnvironment.CreateGenericDiffView();

            // The ignore flags and labels are passed unchanged to the generic diff viewer.
            viewer.Initialize(contentProvider, bIgnoreWhitespace, bIgnoreComments, bIgnoreProperties, stLeftLabel, stRightLabel);

            return viewer;
        }
    }
}
