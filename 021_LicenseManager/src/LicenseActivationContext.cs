/*
 * Holds the URL, ticket id, firm code and CodeMeterActId of one activation, plus a list of uint
 * license ids. Two contexts are equal when those four scalar fields match, whatever their id lists
 * hold.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.LicenseManagement;
using PELTELOR.ElreVia.Utilities;

namespace LicenseManager
{
  public class LicenseActivationContext : ILicenseActivationContext2
  {
    public string Url { get; internal set; }
    public string TicketId { get; internal set; }
    public uint FirmCode { get; internal set; }
    public string CodeMeterActId { get; internal set; }

    /// <summary>
    /// Null ticket id and CodeMeterActId are stored as string.Empty, so Equals and GetHashCode see
    /// empty strings for those two fields. stUrl is stored unchanged, even when it is null.
    /// </summary>
    internal LicenseActivationContext(string stUrl, string stTicketId, uint nFirmCode, string stCodeMeterActId)
      : this()
    {
      this.FirmCode = nFirmCode;
      this.CodeMeterActId = stCodeMeterActId;
      if (this.CodeMeterActId == null)
      {
        this.CodeMeterActId = string.Empty;
      }
      if (stTicketId == null)
      {
        this.TicketId = string.Empty;
      }
      else
      {
        this.TicketId = stTicketId;
      }
      this.Url = stUrl;
    }

    /// <summary>
    /// Backing list for LicenseIds2. Its contents take no part in Equals or GetHashCode.
    /// </summary>
    internal LList<uint> InternalList = new LList<uint>();

    internal LicenseActivationContext()
    {
    }

    public IEnumerable<int> LicenseIds
    {
      get
      {
        throw new NotImplementedException();
      }
      set
      {
        throw new NotImplementedException();
      }
    }

    public IEnumerable<uint> LicenseIds2
    {
      get
      {
        return this.InternalList;
      }
      set
      {
        // Builds a new LList from the sequence, so a list returned earlier by the getter is no
        // longer the backing list.
        this.InternalList = new LList<uint>(value);
      }
    }

    public override bool Equals(object obj)
    {
      LicenseActivationContext laC = obj as LicenseActivationContext;
      if (laC != null)
      {
        return this.FirmCode.Equals(laC.FirmCode) && this.TicketId.Equals(laC.TicketId) && this.Url.Equals(laC.Url) && this.CodeMeterActId.Equals(laC.CodeMeterActId);
      }
      return false;
    }

    /// <summary>
    /// Formats the four fields into one string and hashes it. For example, firm code 12, an empty
    /// CodeMeterActId, ticket "T" and url "u" give "12Tu". Contexts that are equal under Equals
    /// produce the same string and so the same hash.
    /// </summary>
    public override int GetHashCode()
    {
      return String.Format("{0}{1}{2}{3}", this.FirmCode, this.CodeMeterActId, this.TicketId, this.Url).GetHashCode();
    }
  }
}
