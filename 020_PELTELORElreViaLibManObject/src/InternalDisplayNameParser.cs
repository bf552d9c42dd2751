/*
 * Splits a library display name of the form "<title>, <version> (<vendor>)" into its three parts
 * in one left-to-right pass. Each part runs up to its delimiter. The version text must parse for
 * the call to succeed.
 */
using System;
using System.Linq;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.LibManObject
{
    internal static class InternalDisplayNameParser
    {
        /// <summary>
        /// Example: "Util, 3.5 (Acme)" gives title "Util", version text " 3.5 " handed to the
        /// version parser, and company "Acme". It returns false, with all outputs null, when the
        /// version does not parse or anything throws. When the version parses, it returns true only
        /// if the untrimmed title holds more than whitespace.
        /// </summary>
        internal static bool ParseDisplayName(string stDisplayName, out string stTitle, out ILibraryVersion version, out string stCompany)
        {
            System.Diagnostics.Debug.Assert(stDisplayName != null);
            
            int nPos = 0;               // scan position
            LStringBuilder sbTitle = new LStringBuilder();
            LStringBuilder sbVersion = new LStringBuilder();
            LStringBuilder sbCompany = new LStringBuilder();

            // Each call continues from the position after the previous delimiter. A missing
            // delimiter consumes the rest of the string and leaves the later parts empty, so a
            // title can never contain a comma.
            nPos = ParseDisplayNamePart(stDisplayName , ',', nPos, sbTitle);
            nPos = ParseDisplayNamePart(stDisplayName , '(', nPos, sbVersion);
            ParseDisplayNamePart(stDisplayName , ')', nPos, sbCompany);

            try
            {
                stTitle = sbTitle.ToString();      // trimming the title would modify the obtained results. The caller has to trim the title string if he wants to remove white space.
                if (AbstractVersion.TryParse(sbVersion.ToString(), out version) != EAbstractVersionParseErrorReason.NoError)
                {
                    stTitle = null;
                    version = null;
                    stCompany = null;
                    return false;
                }
                stCompany = sbCompany.ToString();
                return stTitle.Trim().Length > 0;
            }
            catch
            {
                stTitle = null;
                version = null;
                stCompany = null;
                return false;   // error indication
            }
        }

        /// <summary>
        /// Appends characters from nPos up to the first cDelimiter. It returns the index just past
        /// that delimiter, or the string length when there is none.
        /// </summary>
        private static int ParseDisplayNamePart(string stDisplayName, char cDelimiter, int nPos, LStringBuilder sbTitle)
        {
            for(; nPos < stDisplayName.Length; nPos++)
            {
                if ( stDisplayName[nPos] == cDelimiter )
                {
                    nPos++;
                    break;
                }
                sbTitle.Append(stDisplayName[nPos]);
            }
            return nPos;
        }
    }

}
