/*
 * Defines the command category the import command reports; Text and Description both read
 * Resources.Category_Text.
 */
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.PLCopenXML.Properties;

namespace PELTELOR.ElreVia.PLCopenXML;

[TypeGuid("{3C887141-5E31-40CB-A894-A7E807C3E190}")]
public class PLCopenXMLCommandCategory : ICommandCategory
{
    /// <summary>
    /// Same value as the TypeGuid attribute; ImportPLCopenXMLCommand.Category returns it.
    /// </summary>
    public static readonly System.Guid Guid = new System.Guid("{3C887141-5E31-40CB-A894-A7E807C3E190}");

    public string Text => Resources.Category_Text;

    public string Description => Resources.Category_Text;
}
