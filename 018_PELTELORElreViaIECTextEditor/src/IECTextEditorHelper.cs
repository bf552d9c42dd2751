namespace PELTELOR.ElreVia.IECTextEditor
{
	using PELTELOR.ElreVia.Controls.Controls;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.Core.Views;
	using System;
	using System.Linq;

	/// <summary>
	/// What the text editor asks of the IEC helpers: the quick tip of the access path under the mouse,
	/// and the inline monitoring boxes of the variables of its text while it is online.
	/// </summary>
	[TypeGuid("{6D3A8E21-4B7C-4F9E-A05D-8C2E1F7B9A64}")]
	public class IECTextEditorHelper : ITextEditorHelper
	{
		/// <summary>
		/// The token id of an identifier, as the TokenMarker produces it.
		/// </summary>
		private const int TokenIdentifier = 22;

		private readonly TokenMarker _tokenMarker = new TokenMarker();

		public QuickTipData GetQuickTip(SynEdControl control, bool bDeclaration, Guid objectGuid, int nLine, int nColumn)
		{
			Token token = _tokenMarker.GetTokenAt(control, nLine, nColumn);
			if (token == null || token.Id != TokenIdentifier)
				return null;
			string stPath = new ReverseInstancePathScanner(_tokenMarker).GetInstancePathAtPosition(control, bDeclaration, token, nLine);
			return string.IsNullOrEmpty(stPath) ? null : QuickTipBuilder.Instance.GetQuickTipData(objectGuid, stPath, out ISignature _);
		}

		/// <summary>
		/// A box for each access path that ends in the text (not followed by ".", "^", "[" or "(") and
		/// names a variable of the instance. Without an instance path only a program has one: itself.
		/// </summary>
		public IInlineTextBox[] CreateInlineTextBoxes(SynEdControl control, Guid objectGuid, Guid applicationGuid, string stInstancePath)
		{
			if (string.IsNullOrEmpty(stInstancePath))
			{
				ISignature sign = APEnvironment.LanguageModelMgr.FindSignature(objectGuid, out IPreCompileContext _);
				if (sign == null || sign.POUType != Operator.optypeProgram)
					return new IInlineTextBox[0];
				stInstancePath = sign.OrgName;
			}
			var monitoring = new InlineMonitoring();
			var scanner = new ReverseInstancePathScanner(_tokenMarker);
			for (int nLine = 0; nLine < control.Lines.Length; nLine++)
			{
				foreach (Token token in _tokenMarker.GetTokens(control, nLine).Where(t => t.Id == TokenIdentifier))
				{
					int nNextLine = nLine;
					Token next = _tokenMarker.GetNextToken(control, token, ref nNextLine, true);
					string stNext = next == null ? null : TokenMarker.GetTokenText(control, nNextLine, next);
					if (stNext == "." || stNext == "^" || stNext == "[" || stNext == "(")
						continue;
					string stPath = scanner.GetInstancePathAtPosition(control, false, token, nLine);
					IVarRef varRef = string.IsNullOrEmpty(stPath) ? null : APEnvironment.LanguageModelMgr.GetVarReference(applicationGuid, stInstancePath + "." + stPath);
					if (varRef != null)
						monitoring.AddWatchBox(nLine, varRef, false);
				}
			}
			return monitoring.WatchBoxes.ToArray<IInlineTextBox>();
		}
	}
}
