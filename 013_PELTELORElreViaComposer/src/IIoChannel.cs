using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Interface for I/O connections to a device channel (not another module instance).
    /// </summary>
    [ReleasedInterface]
    public interface IIoChannel : IIoConnection
    {
        /// <summary>Device instance path. Contains the device name (e.g. "Device.DriverObjName").</summary>
        string DevicePath { get; }
        /// <summary>Optional device connector ID.</summary>
        int? ConnectorId { get; }
        /// <summary>Device parameter ID.</summary>
        uint ParamId { get; }
		/// <summary>Sub element identifier path usually refering to an arraay of input or outputs. Each part is enclosed in '{}'.</summary>
		string SubElemIdPath { get; }
        /// <summary>Path of the arrays.</summary>
        string VisibleElemPath { get; }
    }
}
