/*
 * Identifies one license container by its numeric handle and an info text, and derives its serial
 * and its hard-or-soft kind by parsing that text. The handle and text can only be changed from
 * inside the assembly. The public constructor leaves the handle at -1 and the text empty, and
 * ToString treats that state as unset.
 */
namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using System;
    using PELTELOR.ElreVia.LicenseManagement;

    public class DongleItem : ILicenseContainerIdentifier
    {
        /// <summary>
        /// -1 marks a container with no handle and makes ToString fall back to the base
        /// implementation.
        /// </summary>
        private long _nHandle = -1;
        private string _stInfoText = string.Empty;

        public DongleItem()
        {
        }

        internal DongleItem(long nHandle, string stInfoText)
        {
            this._nHandle = nHandle;
            this._stInfoText = stInfoText;
        }

        //--------------- Instance Properties -------------

        public long Handle
        {
            get
            {
                return this._nHandle;
            }
            internal set
            {
                this._nHandle = value;
            }
        }

        public string InfoText
        {
            get
            {
                return this._stInfoText;
            }
            internal set
            {
                this._stInfoText = value;
            }
        }

        public string SerialNumber
        {
            get
            {
                // Takes the text between "SN=" and the first comma. For example, "SN=3-1234567,
                // Chip=…" gives "3-1234567". Bad positions, such as no comma or a comma before the
                // start, or a null text, are caught and give an empty string.
                string stSerial = string.Empty;
                try
                {
                    int nStart = this._stInfoText.IndexOf("SN=") + 3;
                    int nEnd = this._stInfoText.IndexOf(",");
                    stSerial = this._stInfoText.Substring(nStart, nEnd - nStart);
                }
                catch
                {
                }

                return stSerial;
            }
        }

        //--------------- Over-Ridden Methods -------------

        public override string ToString()
        {
            // When both handle and text are set, the text is prefixed with a hard-dongle or
            // soft-container label. The raw handle is used as the prefix instead when the kind
            // could not be parsed.
            if (this._nHandle != -1 && !string.IsNullOrEmpty(this._stInfoText))
            {
                bool bError;
                if (this.IsHardDongle(out bError) && !bError)
                {
                    return Strings.HardDongleText + ": " + this._stInfoText;
                }

                if (bError)
                {
                    return this._nHandle.ToString() + ": " + this._stInfoText;
                }

                return Strings.SoftcontainerText + ": " + this._stInfoText;
            }

            return base.ToString();
        }

        //--------------- Instance Methods ----------------

        public bool IsHardDongle(out bool bError)
        {
            // First parses the part between "SN=" and the first "-" as a number, and a value below
            // 128 means hard. For example, "SN=3-…" gives 3, which is hard, and "SN=130-…" gives
            // 130, which is not. If that fails, it reads "chip=" up to the last comma and "rev="
            // to the end, without regard to case, and reports hard only when both are positive.
            bError = false;
            try
            {
                int nStart = this._stInfoText.IndexOf("SN=") + 3;
                int nEnd = this._stInfoText.IndexOf("-");
                uint nMask;
                if (uint.TryParse(this._stInfoText.Substring(nStart, nEnd - nStart), out nMask))
                {
                    return nMask < 128;
                }

                short nChip = -1;
                short nRevision = -1;
                int nChipStart = this._stInfoText.ToLowerInvariant().IndexOf("chip=") + 5;
                int nChipEnd = this._stInfoText.ToLowerInvariant().LastIndexOf(',');
                int nRevisionStart = this._stInfoText.ToLowerInvariant().IndexOf("rev=") + 4;
                short.TryParse(this._stInfoText.Substring(nChipStart, nChipEnd - nChipStart), out nChip);
                short.TryParse(this._stInfoText.Substring(nRevisionStart), out nRevision);
                return nRevision > 0 && nChip > 0;
            }
            catch (Exception)
            {
                // Any parse exception sets the error flag and is reported as a hard dongle.
                // Callers that drop the flag therefore treat unreadable text as hard.
                bError = true;
                return true;
            }
        }
    }
}
