/*
 * Supplies the one built-in rebranding by handing out the shared PELTELORToElreviaRebranding
 * instance in a new one-element array on each call.
 */
namespace PELTELOR.ElreVia.LibManObject
{
    using System.Collections.Generic;
    using PELTELOR.ElreVia.Core.Components;

    /// <summary>
    /// Implements the built-in rebranding provider.
    /// </summary>
    [TypeGuid("eeeeeeee-88da-4026-969c-240d76bcd14d")]
    public class FenvavelRebrandingProvider : IRebrandingProvider
    {
        /// <inheritdoc />
        public IEnumerable<IRebranding> GetRebrandings()
        {
            return new IRebranding[] { PELTELORToElreviaRebranding.Instance };
        }
    }
}
