/*
 * Value type for a compiled library file format, identified only by its file extension, with two
 * predefined instances. Equality and hashing both use the extension string. The localized name is
 * looked up by comparing against the predefined extensions.
 */
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LibManObject
{
    internal class CompiledLibraryFormat : ICompiledLibraryFormat, IEquatable<ICompiledLibraryFormat>, IEquatable<CompiledLibraryFormat>
    {
        public static readonly CompiledLibraryFormat CompiledLibrary = new CompiledLibraryFormat("compiled-library");
        public static readonly CompiledLibraryFormat CompiledLibraryV3 = new CompiledLibraryFormat("compiled-library-v3");

        public CompiledLibraryFormat(string fileExtension)
        {
            // A null extension is rejected, so FileExtension is never null and Equals and
            // GetHashCode can rely on it.
            FileExtension = fileExtension ?? throw new ArgumentNullException(nameof(fileExtension));
        }

        #region ICompiledLibraryFormat

        public string FileExtension { get; }

        public string LocalizedName
        {
            get
            {
                // This comparison ignores case, so "Compiled-Library" also maps to the localized
                // name of CompiledLibrary.
                if (CompiledLibrary.FileExtension.Equals(FileExtension, StringComparison.InvariantCultureIgnoreCase))
                    return Strings.LibraryFormat_CompiledLibrary;
                if (CompiledLibraryV3.FileExtension.Equals(FileExtension, StringComparison.InvariantCultureIgnoreCase))
                    return Strings.LibraryFormat_CompiledLibraryV3;
                return FileExtension;
            }
        }

        #endregion ICompiledLibraryFormat

        #region Object

        public override string ToString()
        {
            return FileExtension;
        }

        #endregion Object

        #region IEquatable<ICompiledLibraryFormat>


        public override bool Equals(object obj)
        {
            return Equals(obj as CompiledLibraryFormat);
        }

        /// <summary>
        /// Any other ICompiledLibraryFormat implementation, or null, casts to null and is therefore
        /// unequal.
        /// </summary>
        public bool Equals(ICompiledLibraryFormat other)
        {
            return Equals(other as CompiledLibraryFormat);
        }

        public bool Equals(CompiledLibraryFormat other)
        {
            // Uses ordinal, case-sensitive string equality on the extension, matching the string
            // hash used in GetHashCode.
            return other != null && this.FileExtension == other.FileExtension;
        }


        public override int GetHashCode()
        {
            return EqualityComparer<string>.Default.GetHashCode(FileExtension);
        }

        #endregion IEquatable<ICompiledLibraryFormat>
    }
}
