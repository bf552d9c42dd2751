using System;
using System.Collections.Generic;
using System.Drawing;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibraryRepository
{
    /// <summary>
    /// The icons of the libraries in the browsers. The libraries bring no icons of their own in
    /// this build, so each gets the library icon; the icons are freed with the provider.
    /// </summary>
    internal class LibraryIconProvider : IDisposable
    {
        private readonly Dictionary<IManagedLibrary, Image> _icons = new Dictionary<IManagedLibrary, Image>();

        internal LibraryIconProvider(IManagedLibrary[] libraries)
        {
            foreach (IManagedLibrary library in libraries)
                _icons[library] = null;
        }

        internal Image GetIcon(IManagedLibrary library)
        {
            if (!_icons.TryGetValue(library, out Image image) || image == null)
                _icons[library] = image = (Image)Strings.LibManEditorSmall.Clone();
            return image;
        }

        public void Dispose()
        {
            foreach (Image image in _icons.Values)
                image?.Dispose();
            _icons.Clear();
        }
    }
}
