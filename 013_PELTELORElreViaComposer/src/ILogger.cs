using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// General logging object.
    /// </summary>
    /// <remarks>
    /// The created message is addressed to a <see cref="ILoggerPos"/>.
    /// </remarks>
    [ReleasedInterface]
    public interface ILogger {
        /// <summary>
        /// Writes a message with the given severity at the given logger position; generators must
        /// report errors and warnings through this method.
        /// </summary>
        void Log(ELogSeverity severity, ILoggerPos pos, string stMsg);
    }
}
