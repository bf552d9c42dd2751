namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    public enum LibraryState
    {
        /// <summary>
        /// Unknown is the default value of this enum.
        /// </summary>
        Unknown,
        /// <summary>
        /// The library is available.
        /// </summary>
        Available,
        /// <summary>
        /// The library is required, but not available.
        /// </summary>
        Unavailable,
        /// <summary>
        /// The library is optional, but does not have a valid placeholder.
        /// </summary>
        UnavailableOptional,
        /// <summary>
        /// The library is only recommended and is only needed for special versions of devices and is not necessarily needed by the selected device.
        /// </summary>
        UnavailableNotRequired,
        /// <summary>
        /// Unlicensed and GeneralError carry no description of their own.
        /// </summary>
        Unlicensed,
        /// <summary>
        /// The library was self-signed, but has been tampered with.
        /// </summary>
        Tampered,
        /// <summary>
        /// The library is signed by hybrid hash/signature algorithm.
        /// </summary>
        SignedLegacy,
        /// <summary>
        /// The library is signed by using only .NET signature/hashing algorithms.
        /// </summary>
        SignedWithCertificate,
        ///<summary>
        /// The library is new and unknown as it comes from a future compiler version.
        ///</summary>
        NotYetAvailable,
        /// <summary>
        /// Adding members changes nothing in existing values, since none are assigned explicitly,
        /// but inserting one in the middle does.
        /// </summary>
        GeneralError,
    }
}
