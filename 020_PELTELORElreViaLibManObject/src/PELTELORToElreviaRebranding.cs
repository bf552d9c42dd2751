namespace PELTELOR.ElreVia.LibManObject
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Implements a rebranding from the former company name to the current one.
    /// </summary>
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Class name cannot begin with a digit")]
    public class PELTELORToElreviaRebranding : IRebranding
    {
        /// <summary>
        /// Singleton instance
        /// </summary>
        internal static PELTELORToElreviaRebranding Instance { get; } = new PELTELORToElreviaRebranding();

        /// <summary>
        /// Prevent object creation.
        /// </summary>
        private PELTELORToElreviaRebranding() { }

        /// <inheritdoc />
        public string OldCompanyName => "Northwind Traders Inc";

        /// <inheritdoc />
        public string NewCompanyName => "ELREVIA";
    }
}
