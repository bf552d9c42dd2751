/*
 * Declares the optional single-use command-line option "onlinehelplogfile", whose value Common
 * passes to the help viewer as --logfile.
 */
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.OnlineHelp;

[TypeGuid("A6295473-8692-4820-A0B1-E85654F0E3EA")]
internal class OnlineHelpOptionLogFile : ICommandLineOptionDescription, ICommandLineDescription
{
    public bool Unique => true;

    public string CmdName => "onlinehelplogfile";

    public string CmdDescription => Properties.Resources.OnlineHelpOptionLogFile_Description;

    public bool Mandatory => false;

    public string AliasFor => string.Empty;

    public string DefaultValue => string.Empty;

    /// <summary>
    /// Accepts any value, including an empty one.
    /// </summary>
    public void Check(string value)
    {
    }
}
