/*
 * Picks the structured view for a root object type. Each registered provider is asked in turn, and
 * the first non-null, non-empty guid wins. A fixed default guid is used when no provider answers.
 * The other method fetches that view for the given project handle from the object manager.
 */
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager
{
    /// <summary>
    /// determine the standard StructuredView to use on project load
    /// </summary>
    [TypeGuid("{048DD302-8B47-4880-9FD6-536F86437471}")]
    public class StructuredViewDiscriminator : IStructuredViewDeterminator
    {
        private static readonly Guid GUID_SVPOUS = new Guid("{21AF5390-2942-461a-BF89-951AAF6999F1}");

        public IStructuredView GetStructuredViewForRootObjectType(int projectHandle, Type rootObjectType)
        {
            Guid guid = GetStructuredViewGuidForRootObjectType(rootObjectType);
            return APEnvironment.ObjectMgr.GetStructuredView(projectHandle, guid);
        }

        public Guid GetStructuredViewGuidForRootObjectType(Type rootObjectType)
        {
            return APEnvironment.StructuredViewDeterminationProviders.
                    Select(
                        (provider) => provider.GetStructuredViewForRootObjectType(rootObjectType)).
                    FirstOrDefault((svGuid) => svGuid.HasValue && svGuid != Guid.Empty) ?? GUID_SVPOUS;
        }
    }
}
