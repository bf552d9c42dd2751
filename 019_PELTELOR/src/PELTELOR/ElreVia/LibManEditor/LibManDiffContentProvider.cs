/*
 * Builds the rows of a side-by-side diff of two library manager objects. GetRows reads both
 * objects anew on each call and fills three groups in a fixed order: top-level libraries,
 * redirections, and parameter values grouped by library. The shared Rows helper merges the keys of
 * a left and a right dictionary into one row per key, and each caller turns values into text with
 * its own function. Redirection and parameter rows are then renamed with a prefix, so the diff
 * view gets flat names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// What the diff view shows of two library managers: a row per top-level library (its
    /// namespace, attributes and default resolution), per placeholder redirection and per
    /// parameter value, each with the left and the right text ("" where a side has none).
    /// </summary>
    internal class LibManDiffContentProvider : IDiffGenericContentProvider
    {
        /// <summary>
        /// The project handle and object guid of each side are all that is stored, so every GetRows
        /// call works on the objects as they are at that moment.
        /// </summary>
        private readonly int _nLeftProjectHandle;
        private readonly Guid _leftObjectGuid;
        private readonly int _nRightProjectHandle;
        private readonly Guid _rightObjectGuid;
        private readonly IDiffModificationsTable _modifications;

        internal LibManDiffContentProvider(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid, IDiffModificationsTable modifications)
        {
            _nLeftProjectHandle = nLeftProjectHandle;
            _leftObjectGuid = leftObjectGuid;
            _nRightProjectHandle = nRightProjectHandle;
            _rightObjectGuid = rightObjectGuid;
            _modifications = modifications;
        }

        /// <summary>
        /// The cast assumes the guid names a library manager object; an object of another type
        /// makes the cast throw.
        /// </summary>
        private static ILibManObject Read(int nProjectHandle, Guid objectGuid)
        {
            return (ILibManObject)APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, objectGuid).Object;
        }

        public IEnumerable<DiffGenericRow> GetRows()
        {
            ILibManObject left = Read(_nLeftProjectHandle, _leftObjectGuid);
            ILibManObject right = Read(_nRightProjectHandle, _rightObjectGuid);
            var rows = new List<DiffGenericRow>();
            rows.AddRange(Rows(left.GetTopLevelLibManItemTable(), right.GetTopLevelLibManItemTable(), Describe));
            // Redirection values are already text, so the identity function describes them; the
            // key of each row is then prefixed with the redirection caption, e.g. key "X" becomes
            // the caption, a space, then "X".
            rows.AddRange(Rows(left.GetRedirections(), right.GetRedirections(), r => r).Select(r => new DiffGenericRow(Strings.DiffRedirection + " " + r.Name, r.Left, r.Right)));
            var leftParameters = left.GetParameterValues();
            var rightParameters = right.GetParameterValues();
            // The library names of both sides are merged with the default string comparer, unlike
            // the case-insensitive order inside Rows, and each library's parameters are listed in
            // turn.
            foreach (string stLibrary in leftParameters.Keys.Union(rightParameters.Keys).OrderBy(k => k))
            {
                leftParameters.TryGetValue(stLibrary, out Dictionary<string, IExpression> l);
                rightParameters.TryGetValue(stLibrary, out Dictionary<string, IExpression> r);
                // A library missing on one side gets an empty dictionary, so each of its
                // parameters shows "" on that side; e?.ToString() turns a null expression into
                // null text instead of throwing; a row name is "Library.Parameter".
                rows.AddRange(Rows(l ?? new Dictionary<string, IExpression>(), r ?? new Dictionary<string, IExpression>(), e => e?.ToString())
                    .Select(row => new DiffGenericRow(stLibrary + "." + row.Name, row.Left, row.Right)));
            }
            return rows;
        }

        private static IEnumerable<DiffGenericRow> Rows<T>(Dictionary<string, T> left, Dictionary<string, T> right, Func<T, string> describe)
        {
            // Union compares keys case-sensitively, so "Std" on the left and "std" on the right
            // give two rows, placed next to each other by the case-insensitive sort.
            foreach (string stKey in left.Keys.Union(right.Keys).OrderBy(k => k, StringComparer.OrdinalIgnoreCase))
            {
                // A key absent from a side yields "" without calling describe, e.g. "Util" only on
                // the left gives ("Util", its description, "").
                string stLeft = left.TryGetValue(stKey, out T l) ? describe(l) : string.Empty;
                string stRight = right.TryGetValue(stKey, out T r) ? describe(r) : string.Empty;
                yield return new DiffGenericRow(stKey, stLeft, stRight);
            }
        }

        private static string Describe(ILibManItem item)
        {
            // Parts are appended in a fixed order (namespace, default resolution for placeholders,
            // then the flags), so two items with the same settings produce equal text and their
            // row shows no difference.
            ExtendedLibManItemAttributes attributes = ExtendedLibManItemAttributes.CreateFromItem(item);
            string stText = Strings.ColumnNamespace + ": " + item.Namespace;
            if (item is IPlaceholderLibManItem placeholder)
                stText += "; " + Strings.DiffDefaultResolution + ": " + placeholder.DefaultResolution;
            if (attributes.SystemLibrary)
                stText += "; system";
            if (attributes.HideWhenReferencedAsDependency)
                stText += "; hidden";
            if (attributes.Optional)
                stText += "; optional";
            if (attributes.QualifiedOnly)
                stText += "; qualified only";
            if (attributes.LinkAllContent)
                stText += "; link all";
            if (attributes.PublishSymbolsInContainer)
                stText += "; publish";
            return stText;
        }
    }
}
