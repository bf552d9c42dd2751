namespace PELTELOR.ElreVia.AutoDeclare
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Windows.Forms;
  using PELTELOR.ElreVia.Core.LanguageModel;
  using PELTELOR.ElreVia.Core.Objects;
  using PELTELOR.ElreVia.Core.Views;
  using PELTELOR.ElreVia.POUObject;
  using PELTELOR.ElreVia.VarDeclObject;

  /// <summary>
  /// The default auto declare: finds the undeclared identifier at the position, proposes its
  /// declaration (scope VAR, the type the compiler guesses from its use), lets the user change it
  /// when the main window is shown, and writes it into the declaration of the POU
  /// (or, for VAR_GLOBAL, of the chosen global variable list).
  /// </summary>
  public class AutoDeclareService : IAutoDeclareService
  {
    /// <summary>
    /// The declaration to write.
    /// </summary>
    internal class Proposal
    {
      public string Scope = "VAR";
      public string Name;
      public string Type;
      public string InitValue = string.Empty;
      public string Comment = string.Empty;
      public IAutoDeclareObject Target;
    }

    public void Invoke(IEditorView editorView, long nPosition, int nLength, bool bShowDialog, IAutoDeclareObject preselectedObject)
    {
      if (editorView == null)
        throw new ArgumentNullException("editorView");
      IEditor editor = editorView.Editor;
      IMetaObject metaObject = editor.GetObjectToRead();
      if (metaObject == null || metaObject.Object == null)
        return;

      // the identifier at the cursor (or the selection), looked up in its line so that its use
      // there suggests the type
      long lPosition = nPosition;
      int nContentLength = Math.Max(0, nLength);
      string stIdentifier = metaObject.Object.GetContentString(ref lPosition, ref nContentLength, true);
      if (string.IsNullOrWhiteSpace(stIdentifier))
        return;
      long lLinePosition = nPosition;
      int nLineLength = 0;
      string stContent = metaObject.Object.GetContentString(ref lLinePosition, ref nLineLength, false) ?? stIdentifier;

      IAutoDeclareInformationProvider provider;
      IPreCompileContext pcc;
      string stPOU, stAction;
      IDeclarationInfo[] infos = Common.GetDeclarationInfos(editor.ProjectHandle, editor.ObjectGuid, stContent, out provider, out pcc, out stPOU, out stAction);
      IDeclarationInfo info = infos?.FirstOrDefault(i => string.Equals(i.Name, stIdentifier.Trim(), StringComparison.OrdinalIgnoreCase));
      if (info == null)
      {
        APEnvironment.MessageService.Information(string.Format(Strings.Get("NothingToDeclare"), stIdentifier.Trim()), "NothingToDeclare");
        return;
      }

      Proposal proposal = CreateProposal(info, pcc, stPOU, preselectedObject);
      if (bShowDialog && IsFrameShown() && !ShowDialog(proposal, pcc, stPOU))
        return;
      Declare(editor.ProjectHandle, proposal);
    }

    /// <summary>
    /// The dialog is shown where the main window is; without it (batch) the proposal is taken.
    /// </summary>
    private static bool IsFrameShown()
    {
      var frame = APEnvironment.FrameForm;
      return frame != null && frame.Form != null && frame.Form.Visible;
    }

    internal static Proposal CreateProposal(IDeclarationInfo info, IPreCompileContext pcc, string stPOU, IAutoDeclareObject preselectedObject)
    {
      ISignature pou = FindPOU(pcc, stPOU);
      return new Proposal
      {
        Name = info.Name,
        Type = string.IsNullOrEmpty(info.ProposedType) ? "BOOL" : info.ProposedType,
        Target = preselectedObject ?? (pou == null ? (IAutoDeclareObject)EmptyAutoDeclareObject.Singleton : new ExistingAutoDeclareObject(pou.ObjectGuid, pou.OrgName))
      };
    }

    private static ISignature FindPOU(IPreCompileContext pcc, string stPOU)
    {
      var ctx = pcc as ICompileContextCommon;
      return ctx?.AllSignatures.FirstOrDefault(s => string.Equals(s.OrgName, stPOU, StringComparison.OrdinalIgnoreCase) && s.POUType != Operator.Action);
    }

    private static bool ShowDialog(Proposal proposal, IPreCompileContext pcc, string stPOU)
    {
      using (var dlg = new AutoDeclareSelectionDialog())
      {
        dlg.Scope = proposal.Scope;
        dlg.VariableName = proposal.Name;
        dlg.VariableType = proposal.Type;
        var objects = new List<IAutoDeclareObject> { proposal.Target };
        var ctx = pcc as ICompileContextCommon;
        if (ctx != null)
          objects.AddRange(ctx.AllSignatures.Where(s => s.POUType == Operator.GVL).Select(s => (IAutoDeclareObject)new ExistingAutoDeclareObject(s.ObjectGuid, s.OrgName)));
        if (APEnvironment.TryCreateAddObjectService() != null)
          objects.Add(CreateAutoDeclareObject.Singleton);
        dlg.SetObjects(objects.Distinct(), proposal.Target);
        if (dlg.ShowDialog(APEnvironment.FrameForm) != DialogResult.OK)
          return false;
        proposal.Scope = dlg.Scope ?? proposal.Scope;
        proposal.Name = dlg.VariableName;
        proposal.Type = dlg.VariableType;
        proposal.InitValue = dlg.InitValue;
        proposal.Comment = dlg.Comment;
        proposal.Target = dlg.SelectedObject ?? proposal.Target;
        return !string.IsNullOrEmpty(proposal.Name) && !string.IsNullOrEmpty(proposal.Type);
      }
    }

    /// <summary>
    /// Writes the declaration into the declaration text of the target object.
    /// </summary>
    internal static void Declare(int nProjectHandle, Proposal proposal)
    {
      if (proposal.Target == null || proposal.Target.ObjectGuid == Guid.Empty)
        return;
      IMetaObject mo = APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, proposal.Target.ObjectGuid);
      ITextVarDeclObject decl = (mo.Object as IPOUObject)?.Interface as ITextVarDeclObject ?? mo.Object as ITextVarDeclObject;
      if (decl == null)
      {
        APEnvironment.ObjectMgr.SetObject(mo, false);
        APEnvironment.MessageService.Error(string.Format(Strings.Get("NoDeclarationText"), mo.Name), "NoDeclarationText");
        return;
      }
      decl.TextDocument.Text = InsertDeclaration(decl.TextDocument.Text, proposal.Scope, FormatDeclaration(proposal));
      APEnvironment.ObjectMgr.SetObject(mo, true);
    }

    /// <summary>
    /// "name : TYPE := init;	// comment"
    /// </summary>
    internal static string FormatDeclaration(Proposal proposal)
    {
      var sb = new StringBuilder();
      sb.Append(proposal.Name).Append(" : ").Append(proposal.Type);
      if (!string.IsNullOrEmpty(proposal.InitValue))
        sb.Append(" := ").Append(proposal.InitValue);
      sb.Append(';');
      if (!string.IsNullOrEmpty(proposal.Comment))
        sb.Append("\t// ").Append(proposal.Comment);
      return sb.ToString();
    }

    /// <summary>
    /// Inserts the line at the end of the first block of the scope (a block with CONSTANT, RETAIN
    /// or PERSISTENT is not taken); without such a block a new one is appended.
    /// </summary>
    internal static string InsertDeclaration(string stText, string stScope, string stLine)
    {
      string nl = stText.Contains("\r\n") ? "\r\n" : "\n";
      List<string> lines = stText.Replace("\r\n", "\n").Split('\n').ToList();
      var blockStart = new Regex(@"^\s*" + Regex.Escape(stScope) + @"\b(?!.*\b(CONSTANT|RETAIN|PERSISTENT)\b)", RegexOptions.IgnoreCase);
      var blockEnd = new Regex(@"^\s*END_VAR\b", RegexOptions.IgnoreCase);
      for (int i = 0; i < lines.Count; i++)
      {
        if (!blockStart.IsMatch(lines[i]))
          continue;
        for (int k = i + 1; k < lines.Count; k++)
        {
          if (blockEnd.IsMatch(lines[k]))
          {
            lines.Insert(k, "\t" + stLine);
            return string.Join(nl, lines);
          }
        }
      }
      while (lines.Count > 0 && lines[lines.Count - 1].Trim().Length == 0)
        lines.RemoveAt(lines.Count - 1);
      lines.Add(stScope.ToUpperInvariant());
      lines.Add("\t" + stLine);
      lines.Add("END_VAR");
      return string.Join(nl, lines) + nl;
    }
  }
}
