namespace PELTELOR.ElreVia.IECTextEditor
{
	using PELTELOR.ElreVia.Core.LanguageModel;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Finds the signature behind an access path in an object (the function block of an instance,
	/// the POU itself) and the FB_init method of a function block instance.
	/// </summary>
	internal abstract class AbstractFB_InitSupportingBuilder
	{
		private const string FB_INIT = "FB_init";
		private static readonly string[] DEFAULT_FB_INIT_PARAMETERS = { "bInitRetains", "bInCopyCode" };

		protected AbstractFB_InitSupportingBuilder()
		{
		}

		/// <summary>
		/// The FB_init method of the function block that the access path is an instance of.
		/// </summary>
		protected ISignature DetermineFBInitSignature(Guid gdObject, string stAccessPath, out IPreCompileContext pcc)
		{
			DetermineSignature(gdObject, stAccessPath, out ISignature sign, out IPreCompileContext11 pcc11, out IIdentifierInfo[] infos);
			pcc = pcc11;
			if (sign == null || pcc11 == null)
				return null;
			var context = pcc11 as ICompileContextCommon;
			return context?.AllSignatures.FirstOrDefault(s => s.ParentObjectGuid == sign.ObjectGuid
				&& string.Equals(s.OrgName, FB_INIT, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The signature behind the access path (the type of an instance, or the POU named), with
		/// the identifier infos of its variables as seen through the path.
		/// </summary>
		protected void DetermineSignature(Guid gdObject, string stAccessPath, out ISignature sign, out IPreCompileContext11 pcc, out IIdentifierInfo[] infos)
		{
			sign = null;
			infos = new IIdentifierInfo[0];
			APEnvironment.LanguageModelMgr.FindSignature(gdObject, out IPreCompileContext pccFound);
			pcc = pccFound as IPreCompileContext11;
			if (pcc == null || string.IsNullOrEmpty(stAccessPath))
				return;

			IIdentifierInfo info = pcc.GetIdentifierInfo(gdObject, stAccessPath)?.FirstOrDefault();
			if (info == null)
				return;
			if (info.Variable == null)
			{
				sign = info.Signature;
			}
			else
			{
				int signatureId = (info.Type as IUserdefType)?.SignatureId ?? -1;
				sign = signatureId < 0 ? null : ((ICompileContextCommon)pcc).GetSignatureById(signatureId);
			}
			if (sign == null)
				return;

			var memberInfos = new List<IIdentifierInfo>();
			foreach (IVariable var in sign.All)
			{
				IIdentifierInfo member = pcc.GetIdentifierInfo(gdObject, stAccessPath + "." + var.OrgName)?.FirstOrDefault();
				if (member != null && member.Variable != null)
					memberInfos.Add(member);
			}
			infos = memberInfos.ToArray();
		}

		protected bool IsDefaultFB_InitParameter(IVariable var)
		{
			return DEFAULT_FB_INIT_PARAMETERS.Any(name => string.Equals(name, var.OrgName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The return value of a function or method: the output named like the signature.
		/// </summary>
		protected bool IsDefaultVarOutput(IVariable var, ISignature sign)
		{
			return var.GetFlag(VarFlag.VARFLAG_RETVAL) && string.Equals(var.Name, sign.Name, StringComparison.OrdinalIgnoreCase);
		}
	}
}
