/*
 * Finds the call stack frame of an online application that holds a stack variable, and binds
 * stack-relative addresses to a frame. FindStackFrameForVarRef resolves the signature declaring
 * the variable. It first accepts the frame the breakpoint manager reports as current if that frame
 * belongs to the signature, and otherwise scans the stack for a plausible frame.
 * SetFramePointerInAllAddressInfos writes a frame's stack pointer into every stack-relative node
 * of an address tree.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Breakpoints;
using PELTELOR.ElreVia.LanguageModelUtilities;

namespace PELTELOR.ElreVia.OnlineManager
{
	internal static class StackMonitoringHelper
	{
		internal static ICallStackEntry2 FindStackFrameForVarRef(IOnlineApplication onlApp, IVarRef3 varRef)
		{
			ICompileContext comcon = APEnvironment.LanguageModelMgr.GetReferenceContextIfAvailable(varRef.ApplicationGuid);
			if (comcon == null)
			{
				return null;
			}

			// Without a reference context or the extended compile utilities, the declaring
			// signature cannot be found, so no frame is returned.
			if (!(APEnvironment.LanguageModelUtilities.CompileUtils is ICompileUtilities3 luc)) return null;
			ISignature sign = luc.GetCalledSignatureForStackVariable(varRef, out IExpression callingExpression);

			ICallStackEntry2 result = TryGetActiveCallStackEntry(onlApp, comcon, sign);

			if (result == null) {
				result = TryGuessingActiveCallStackEntry(onlApp, comcon, varRef, sign, callingExpression);
			}
			return result;
		}

		/// <summary>
		/// True for signatures whose frames need no instance check: a function block, or a method
		/// whose parent is a program or property.
		/// </summary>
		private static bool IsStaticSignature(ICompileContext comcon, ISignature sign)
		{
			switch (sign.POUType)
			{
				case Operator.FunctionBlock:
					return true;
					
				case Operator.Method:
					ISignature parent = comcon.GetSignatureById(sign.ParentSignatureId);
					return parent != null && (parent.POUType == Operator.Program || parent.POUType == Operator.Property);
				default:
					return false;
			}
		}
		private static ICallStackEntry2 TryGuessingActiveCallStackEntry(IOnlineApplication onlApp, ICompileContext comcon, IVarRef3 varRef, ISignature declaringSignOfVar, IExpression callingExpression)
		{
			// Returns the first frame, in CallStack order, whose compiled POU has the declaring
			// signature and passes the instance checks; entries without location information are
			// passed over.
			foreach (ICallStackEntry entry in onlApp.CallStack) {
				ICallStackEntry2 entry2 = entry as ICallStackEntry2;
				if (entry2.LocationInformation != null) {
					ISignature stackSign = comcon.GetSignatureById(entry2.LocationInformation.CompiledPOU.SignatureId);
					if (declaringSignOfVar != null && declaringSignOfVar.Id == stackSign.Id) {
						if (IsStaticSignature(comcon, declaringSignOfVar)) {
							return entry2;
						}
						if (declaringSignOfVar.POUType == Operator.Method) {
							// For methods, the instance comes from the variable's instance path,
							// falling back to the calling expression, and is resolved to a var ref
							// so its address can be compared with the frame's instance.
							IExpression expr = varRef.InstancePathExpression ?? callingExpression;
							IVarRef vr = APEnvironment.LanguageModelMgr.GetVarReference(comcon.ApplicationGuid, expr.ToString(), true);
							if (vr != null && entry2.LocationInformation.VarRef != null) {
								IAbsoluteAddressInfo stackAbsAdr = entry2.LocationInformation.VarRef.AddressInfo as IAbsoluteAddressInfo;
								if (stackAbsAdr == null) {
									continue;
								}
								IAbsoluteAddressInfo vrAbsAdr = vr.AddressInfo as IAbsoluteAddressInfo;
								// An instance without an absolute address cannot be compared, so
								// the first frame of the signature is accepted; a frame lacking
								// one is skipped instead.
								if (vrAbsAdr == null) {
									return entry2;
								}
								if (vrAbsAdr.Offset == stackAbsAdr.Offset && vrAbsAdr.Area == stackAbsAdr.Area) {
									return entry2;
								}
							}
							// An unresolvable instance or a THIS reference matches a frame that
							// records no instance var ref.
							if (vr == null || vr.GetFlag(VarRefFlag.This)) {
								if(entry2.LocationInformation.VarRef == null) {
									return entry2;			
								}
							}
						}
					}
				}
			}
			return null;
		}
		private static ICallStackEntry2 TryGetActiveCallStackEntry(IOnlineApplication onlApp, ICompileContext comcon, ISignature declaringSignOfVar)
		{
			ICallStackEntry[] stack = onlApp.CallStack;
			// The index is null when the breakpoint manager lacks IBPManager8 or reports no
			// current entry; the bounds check rejects an index beyond the current stack.
			int? activeStackEntryIndex = ((APEnvironment.BPMgr as IBPManager8)?.GetCurrentCallstackEntry(onlApp.ApplicationGuid) as ICallStackEntryInformation)?.CallStackEntryIndex;
			if (activeStackEntryIndex != null && activeStackEntryIndex < stack.Length)
			{
				ICallStackEntry2 entry2 = stack[activeStackEntryIndex.Value] as ICallStackEntry2;
				if (entry2 != null && entry2.LocationInformation != null)
				{
					ISignature stackSign = comcon.GetSignatureById(entry2.LocationInformation.CompiledPOU.SignatureId);
					if (declaringSignOfVar != null && declaringSignOfVar.Id == stackSign.Id)
					{
						return entry2;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Recurses through dereference, component, bit and array nodes to their bases and through
		/// every array index, setting the base pointer on each stack-relative node. For example,
		/// arr[i] with both arr and i on the stack gets stackPointer in both. Other address kinds
		/// are left unchanged.
		/// </summary>
		internal static void SetFramePointerInAllAddressInfos(IAddressInfo adrInfo, ulong stackPointer)
		{
			if (adrInfo is IDeRefAccessInfo)
			{
				SetFramePointerInAllAddressInfos((adrInfo as IDeRefAccessInfo).Base, stackPointer);
				return;
			}

			if (adrInfo is ICompoAddressInfo)
			{
				SetFramePointerInAllAddressInfos((adrInfo as ICompoAddressInfo).Base, stackPointer);
				return;
			}

			if (adrInfo is IBitAddressInfo)
			{
				SetFramePointerInAllAddressInfos((adrInfo as IBitAddressInfo).Base, stackPointer);
				return;
			}

			if (adrInfo is IArrayAccessAddressInfo)
			{
				IArrayAccessAddressInfo arrayInfo = adrInfo as IArrayAccessAddressInfo;
				SetFramePointerInAllAddressInfos(arrayInfo.Base, stackPointer);
				foreach (IAddressInfo ai in arrayInfo.Indexes)
				{
					SetFramePointerInAllAddressInfos(ai, stackPointer);
				}
				return;
			}

			if (adrInfo is IStackRelativeAddressInfo3)
			{
				(adrInfo as IStackRelativeAddressInfo3).BasePointer = stackPointer;
				return;
			}
		}
	}
}
