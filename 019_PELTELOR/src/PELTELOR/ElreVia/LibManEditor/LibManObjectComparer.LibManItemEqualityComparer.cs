/*
 * Equality comparers used by LibManObjectComparer. Library items are equal when name, namespace,
 * extended attributes and placeholder default resolution all match, and expressions are equal when
 * their text forms match. Dictionaries are compared through Common.EqualsDictionary with a given
 * value comparer. The item and dictionary comparers throw from GetHashCode, so only their Equals
 * can be used, not hashed lookups.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.ProjectCompare;
using System.Diagnostics;

namespace PELTELOR.ElreVia.LibManEditor
{
    // implementation of EqualityComparer<ILibManItem>
    public partial class LibManObjectComparer
    {
        public sealed class LibManItemEqualityComparer : IEqualityComparer<ILibManItem>
        {
            /// <summary>
            /// Returns true, if the specified objects are equal to each other
            /// </summary>
            public bool Equals(ILibManItem x, ILibManItem y)
            {
                // This also makes two nulls equal.
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                {
                    // x or y or both is null
                    return false;
                }

                // The cheap name test runs before GetItemInfo builds attribute objects for both
                // items.
                if (x.Name != y.Name)
                {
                    return false;
                }

                string stNamespaceX;
                ExtendedLibManItemAttributes attributesX;
                string stDefaultResolutionX;
                GetItemInfo(x, out stNamespaceX, out attributesX, out stDefaultResolutionX);

                string stNamespaceY;
                ExtendedLibManItemAttributes attributesY;
                string stDefaultResolutionY;
                GetItemInfo(y, out stNamespaceY, out attributesY, out stDefaultResolutionY);

                if (!string.Equals(stNamespaceX, stNamespaceY))
                {
                    return false;
                }

                if (!attributesX.Equals(attributesY))
                {
                    return false;
                }

                if (!string.Equals(stDefaultResolutionX, stDefaultResolutionY))
                {
                    return false;
                }

                return true;
            }

            static void GetItemInfo(ILibManItem lmi, out string stNamespace, out ExtendedLibManItemAttributes attributes, out string stDefaultResolution)
            {
                Debug.Assert(lmi != null);

                stNamespace = lmi.Namespace;
                attributes = ExtendedLibManItemAttributes.CreateFromItem(lmi);
                // An item that is not a placeholder reports an empty resolution, so two such items
                // always pass the resolution check.
                stDefaultResolution = (lmi as IPlaceholderLibManItem) != null ? ((IPlaceholderLibManItem)lmi).DefaultResolution : string.Empty;
            }

            public int GetHashCode(ILibManItem obj)
            {
                throw new NotImplementedException("Not needed at the current time.");
            }

            public LibManItemEqualityComparer()
            {
            }

            /// <summary>
            /// Shared instance; the comparer holds no state.
            /// </summary>
            public static readonly LibManItemEqualityComparer Instance = new LibManItemEqualityComparer();
        }

        public sealed class ExpressionEqualityComparer : IEqualityComparer<IExpression>
        {
            public bool Equals(IExpression x, IExpression y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                {
                    // x or y or both is null
                    return false;
                }

                // Two expressions that print the same text are equal, whatever their object
                // identity.
                return x.ToString() == y.ToString();
            }

            public int GetHashCode(IExpression obj)
            {
                // Uses the same text as Equals, so equal expressions hash alike; a null argument
                // throws NullReferenceException.
                return obj.ToString().GetHashCode();
            }

            public ExpressionEqualityComparer()
            {
            }

            public static readonly ExpressionEqualityComparer Instance = new ExpressionEqualityComparer();
        }

        public sealed class DictionaryEqualityComparer<TKey, TValue> : IEqualityComparer<Dictionary<TKey, TValue>>
        {
            public readonly IEqualityComparer<TValue> Comparer;

            public DictionaryEqualityComparer(IEqualityComparer<TValue> comparer)
            {
                // A null value comparer is rejected here, so Equals never runs without one.
                Comparer = comparer ?? throw new ArgumentNullException(nameof(comparer));
            }

            public bool Equals(Dictionary<TKey, TValue> x, Dictionary<TKey, TValue> y)
            {
                return Common.EqualsDictionary(x, y, Comparer);
            }

            public int GetHashCode(Dictionary<TKey, TValue> obj)
            {
                throw new NotImplementedException("Not needed at the current time.");
            }
        }
    }
}
