/*
 * Validates a company name or title string, yielding one result per problem found: forbidden
 * characters first, then leading or trailing spaces, or only Regular when neither applies.
 */
namespace PELTELOR.ElreVia.LibManObject
{
    using System.Collections.Generic;

    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Components;

    /// <seealso cref="PELTELOR.ElreVia.LibManObject.ILibraryPropertyCheckerService" />
    [TypeGuid("bbbbbbbb-8689-48f0-94e0-ddc175a8b82d")]
    public class LibraryPropertyCheckerService : ILibraryPropertyCheckerService
    {
        /// <summary>
        /// Checks the company.
        /// </summary>
        /// <param name="stCompany">The company name.</param>
        /// <returns>IEnumerable&lt;ELibraryPropertyCheckResult&gt;.</returns>
        public IEnumerable<ELibraryPropertyCheckResult> CheckCompany(string stCompany)
        {
            return GeneralCheck(stCompany);
        }

        /// <summary>
        /// Checks the title.
        /// </summary>
        /// <param name="stTitle">The title.</param>
        /// <returns>IEnumerable&lt;ELibraryPropertyCheckResult&gt;.</returns>
        public IEnumerable<ELibraryPropertyCheckResult> CheckTitle(string stTitle)
        {
            return GeneralCheck(stTitle);
        }

        /// <summary>
        /// This is a lazy iterator, so nothing is checked until the caller enumerates, and a null
        /// stItem throws at that point rather than at the call.
        /// </summary>
        private IEnumerable<ELibraryPropertyCheckResult> GeneralCheck(string stItem)
        {
            bool bError = false;
            // Any '(', ')' or ',' is reported once as Comma; for example "Acme (EU)" yields only
            // Comma.
            if (stItem.IndexOfAny(new char[] { '(', ')', ',' }) >= 0)
            {
                bError = true;
                yield return ELibraryPropertyCheckResult.Comma;
            }
            // Only the space character counts here, not tabs; " Acme," yields both Comma and
            // BeginEndSpaces.
            if (stItem.EndsWith(" ") || stItem.StartsWith(" "))
            {
                bError = true;
                yield return ELibraryPropertyCheckResult.BeginEndSpaces;
            }
            if (!bError)
                yield return ELibraryPropertyCheckResult.Regular;

            yield break;
        }
    }
}
