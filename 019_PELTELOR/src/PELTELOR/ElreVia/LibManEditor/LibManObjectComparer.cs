/*
 * Decides whether two library manager objects are equal for project comparison, and adds extension
 * methods that turn such an object into plain dictionaries for the check. CheckEquality compares,
 * in order, the top-level libraries keyed by name, the placeholder redirections, and the parameter
 * values per namespace, stopping at the first difference. The nested comparers from the partial
 * class judge single items and expressions. An object without ILibManObject5 or ILibManObject11
 * yields an empty redirection or parameter table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// LibMan object comparer
    /// You may use this object comparer if you need to compare two ILibManObject objects that are read from LMP files.
    /// </summary>
    [TypeGuid("{17EA3C00-15DB-4df1-9632-381427672BAB}")]
    public partial class LibManObjectComparer : IObjectComparer
    {
        /// <summary>
        /// Compares the inner namespace tables of the parameter values entry by entry with
        /// ExpressionEqualityComparer.
        /// </summary>
        private static readonly DictionaryEqualityComparer<string, IExpression> ExpressionTableEqualityComparer = new DictionaryEqualityComparer<string, IExpression>(ExpressionEqualityComparer.Instance);

        #region Implementation of IObjectComparer

        /// <summary>
        /// Checks if an object type can be compared by the object comparer
        /// </summary>
        /// <param name="objectType">Object type of the objects to compare</param>
        /// <param name="embeddedObjectTypes">Object types of objects which are contained by the object</param>
        /// <returns>True if the object comparer is able to compare objects of this type</returns>
        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
        {
            // A null type is declined, and so is any object that contains embedded objects.
            return objectType != null && typeof(ILibManObject).IsAssignableFrom(objectType) && (embeddedObjectTypes == null || embeddedObjectTypes.Length == 0);
        }

        public bool CheckEquality(IObject leftObject, IObject rightObject, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties)
        {
            // The same reference, including two nulls, gives true. Otherwise both sides must be
            // library manager objects, so a null or other object gives false.
            if (ReferenceEquals(leftObject, rightObject))
            {
                return true;
            }

            ILibManObject lmoLeft = leftObject as ILibManObject;
            if (lmoLeft != null)
            {
                ILibManObject lmoRight = rightObject as ILibManObject;
                if (lmoRight != null)
                {
                    return this.CheckEquality(lmoLeft, lmoRight);
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Compares the top level libraries, the placeholder redirections and the parameter values of two library manager objects
        /// </summary>
        public bool CheckEquality(ILibManObject lmoLeft, ILibManObject lmoRight)
        {
            // Libraries are keyed by name, so each one is matched against the library of the same
            // name on the other side.
            Dictionary<string, ILibManItem> itemsLeft = lmoLeft.GetTopLevelLibManItemTable();
            Dictionary<string, ILibManItem> itemsRight = lmoRight.GetTopLevelLibManItemTable();
            if (!Common.EqualsDictionary(itemsLeft, itemsRight, LibManItemEqualityComparer.Instance))
            {
                return false;
            }

            Dictionary<string, string> redirectionsLeft = lmoLeft.GetRedirections();
            Dictionary<string, string> redirectionsRight = lmoRight.GetRedirections();
            // Redirection targets are compared with invariant-culture string comparison.
            if (!Common.EqualsDictionary(redirectionsLeft, redirectionsRight, StringComparer.InvariantCulture))
            {
                return false;
            }

            Dictionary<string, Dictionary<string, IExpression>> parametersLeft = lmoLeft.GetParameterValues();
            Dictionary<string, Dictionary<string, IExpression>> parametersRight = lmoRight.GetParameterValues();
            if (!Common.EqualsDictionary(parametersLeft, parametersRight, ExpressionTableEqualityComparer))
            {
                return false;
            }

            return true;
        }
    }

    public static class LibManObjectExtensions
    {
        #region ILibManItem related

        public static Dictionary<string, ILibManItem> GetTopLevelLibManItemTable(this ILibManObject lmo)
        {
            // ToDictionary throws ArgumentException if two top-level libraries share a name.
            return lmo.GetAllLibraries(false).ToDictionary(lmi => lmi.Name);
        }

        #endregion

        #region Specifics for controlled objects

        public static Dictionary<string, string> GetRedirections(this ILibManObject lmo)
        {
            if (lmo == null)
            {
                throw new ArgumentNullException("lmo");
            }

            // An object without ILibManObject5 has no redirection data and gives an empty table.
            ILibManObject5 lmo5 = lmo as ILibManObject5;
            if (lmo5 != null)
            {
                IPlaceholderRedirection redirection = lmo5.PlaceholderRedirection;

                Dictionary<string, string> redirections = new Dictionary<string, string>();
                foreach (string name in redirection.GetRedirectedPlaceholderNames())
                {
                    // Add throws if the same placeholder name is reported twice.
                    redirections.Add(name, redirection.GetRedirectedPlaceholderResolution(name));
                }

                return redirections;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        public static Dictionary<string, Dictionary<string, IExpression>> GetParameterValues(this ILibManObject lmo)
        {
            if (lmo == null)
            {
                throw new ArgumentNullException("lmo");
            }

            // An object without ILibManObject11 gives an empty table.
            ILibManObject11 lmo11 = lmo as ILibManObject11;
            if (lmo11 != null)
            {
                var namespaces = lmo11.GetAllLibrariesWithParameterValues();
                var lookup = new Dictionary<string, Dictionary<string, IExpression>>();
                foreach (var ns in namespaces)
                {
                    // Each namespace with parameter values maps to its own table of names to
                    // expressions.
                    lookup.Add(ns, lmo11.GetParameterValues(ns));
                }

                return lookup;
            }
            else
            {
                return new Dictionary<string, Dictionary<string, IExpression>>();
            }
        }

        /// <summary>
        /// Returns the managed library's display name when one is set and non-empty; otherwise, for
        /// unmanaged items or blank display names, it returns the item's Name.
        /// </summary>
        public static string GetKeyForRetrievingParameterTable(this ILibManItem lmi)
        {
            IManagedLibManItem mLmi = lmi as IManagedLibManItem;
            if (mLmi != null && mLmi.ManagedLibrary != null && !string.IsNullOrEmpty(mLmi.ManagedLibrary.DisplayName))
            {
                return mLmi.ManagedLibrary.DisplayName;
            }
            else
            {
                return lmi.Name;
            }
        }

        #endregion
    }
}
