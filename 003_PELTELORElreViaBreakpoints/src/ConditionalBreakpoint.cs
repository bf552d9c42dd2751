/*
 * Checks breakpoint conditions and builds their runtime form. ValidateCondition compiles a
 * condition against an application's compile context and checks that it is boolean.
 * AddInstancesToCondition joins a user condition with THIS-address comparisons for restricted
 * instances, giving one typed expression. CRCTable, also defined here, supplies the static CRC-32
 * lookup table that CRCSum reads.
 */
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Breakpoints {
    internal class ConditionalBreakpoint {
        /// <summary>
        /// Returns true only when the compile context exists, parsing gives no Error or FatalError
        /// message, and the expression type is Bool. Otherwise the reasons go into errors, and any
        /// exception yields false.
        /// </summary>
        internal static bool ValidateCondition(Guid appGuid, bool bDataBreakpoint, ObjectId pou, string stConditionIn, LList<string> errors) {
            try {
                ICompileContext appContext = APEnvironment.LanguageModelMgr.GetCompileContext(appGuid);
                if (appContext == null)
                    return false;
                int id = -1;
                string stCondition = String.Empty;
                IEnumerable<IMessage> messages;
                if (!bDataBreakpoint) {
                    stCondition = stConditionIn;
                    IMetaObjectStub metaObject = APEnvironment.ObjectMgr.GetMetaObjectStub(pou.ProjectHandle, pou.ObjectGuid);
                    if (metaObject == null)
                        return false;
                    ISignature signature = appContext.GetSignature(metaObject.ObjectGuid);
                    if (signature == null)
                        return false;
                    id = signature.Id;
                }
                else {
                    //Compile "{implicit on}\n" + expression + "\n{implicit off}"
                    stCondition = stCondition.Insert(0, "{implicit on}\r\n");
                    stCondition = stCondition + stConditionIn;
                    stCondition = stCondition + "\r\n{implicit off}";
                }

                IExpression expr = APEnvironment.LanguageModelUtilities.CompileUtils.ParseAndTypifyExpression(appGuid, stCondition, id, out messages);
                foreach (IMessage msg in messages) {
                    if (msg.Severity == Severity.Error || msg.Severity == Severity.FatalError)
                        errors.Add(msg.Text);
                }

                // This counts the whole list, including entries the caller added before, so a
                // non-empty incoming list makes the result false.
                if (errors.Count == 0) {
                    if (expr.Type == null || expr.Type.Class != TypeClass.Bool)
                        errors.Add(Strings.ConditionNotBoolean);
                    else
                        return true;
                }
                return false;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Returns null when there is neither a condition nor an instance path, or when a service
        /// is unavailable. With condition c and paths A and B the result is c AND ((THIS = ADR(A))
        /// OR (THIS = ADR(B))).
        /// </summary>
        internal static IExpression AddInstancesToCondition(IBP6 bp, int signId, Guid app) {
            //Return the whole condition and instance compare expression
            if (String.IsNullOrWhiteSpace(bp.Condition) && !bp.InstancePaths.Any())
                return null;

            IExpression expUserCondition = null;
            IExpression expCompleteCondition = null;

            ILanguageModelBuilder9 builder = APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder() as ILanguageModelBuilder9;
            ICompileContext20 reference = APEnvironment.LanguageModelMgr.GetReferenceContextIfAvailable(app) as ICompileContext20;

            if (reference == null || builder == null)
                return null;

            // The user condition is typified in the online scope of signId so that locals resolve.
            // Instance paths are global, so their address expressions use the global scope.
            IScope globalScope = ((ICompileContext)reference).CreateGlobalIScope();
            IScope localScope = reference.CreateOnlineExpressionScope(signId);

            IExpressionTypifier6 localTypifier = APEnvironment.LanguageModelMgr.CreateTypifier(app, localScope, true, true) as IExpressionTypifier6;
            IExpressionTypifier6 globalTypifier = APEnvironment.LanguageModelMgr.CreateTypifier(app, globalScope, true, true) as IExpressionTypifier6;

            if (localTypifier == null || globalTypifier == null) return null;

            bool bUserCondition = !String.IsNullOrWhiteSpace(bp.Condition);
            if (bUserCondition) {
                expCompleteCondition = builder.ParseExpression(bp.Condition, true);
                // Typing errors throw ApplicationException from the helper, and this method lets
                // the exception reach its caller.
                TypifyAndCheckExpression(localTypifier, expCompleteCondition);
                expUserCondition = expCompleteCondition;
            }

            if (bp.InstancePaths.Any()) {
                // This one Bool type is set on every comparison, Or and And node built below,
                // since those composite nodes are not passed to a typifier.
                ICompiledType type = builder.CreateSimpleType(TypeClass.Bool);
                IExpression expCompare = null;
                IExpression expThis = builder.CreateThisExpression(null);
                localTypifier.TypifyExpression(expThis);

                bool bFirst = true;
                foreach (string instancePath in bp.InstancePaths) {
                    // The resource part is stripped from the path, and the path is wrapped as a
                    // global scope expression before its address is taken.
                    IExpression expInstancePath = InstancePathHelper.StripResourceFromInstancePath(instancePath);
                    expInstancePath = builder.CreateGlobalScopeExpression(null, expInstancePath);
                    IExpression aIEC = builder.CreateOperatorExpression(null, Operator.Address, expInstancePath);
                    IExpression thisCompareExp = builder.CreateOperatorExpression(null, Operator.Equal, expThis, aIEC);
                    TypifyAndCheckExpression(globalTypifier, aIEC);
                    builder.SetType(thisCompareExp, type);

                    // The first comparison starts the chain, and each later one is joined with Or
                    // on the right, so the chain grows left-nested.
                    if (bFirst) {
                        bFirst = false;
                        expCompare = thisCompareExp;
                    }
                    else {
                        IOperatorExpression iOpExprTmp = builder.CreateOperatorExpression(null, Operator.Or, expCompare, thisCompareExp);
                        builder.SetType(iOpExprTmp, type);
                        expCompare = iOpExprTmp;
                    }
                }

                if (bUserCondition) {
                    IOperatorExpression andConditions = builder.CreateOperatorExpression(null, Operator.And, expUserCondition, expCompare);
                    builder.SetType(andConditions, type);
                    expCompleteCondition = andConditions;
                }
                else {
                    expCompleteCondition = expCompare;
                }
            }
            return expCompleteCondition;
        }

        /// <summary>
        /// When ICompileUtilities7 is available, only online-variable-relevant errors throw.
        /// Without it, any message at all throws, warnings included. The exception text is
        /// BPCond_VarUnknown followed by each message on its own line.
        /// </summary>
        static void TypifyAndCheckExpression(IExpressionTypifier6 localTypifier, IExpression expUserCondition) {
            IEnumerable<IMessage> messages;
            localTypifier.TypifyAndCheckExpression(expUserCondition, out messages);
            if (APEnvironment.LanguageModelUtilities.CompileUtils is ICompileUtilities7 cu7) {
                if (!cu7.ContainsOnlineVarReferenceRelevantError(messages)) return;
            }
            else if (!messages.Any()) return;
            string strMessage = Strings.BPCond_VarUnknown;
            foreach (var m in messages) {
                strMessage += System.Environment.NewLine + m.Text;
            }
            throw new ApplicationException(strMessage);
        }
    }

    /// <summary>
    /// Lookup table for reflected CRC-32 with polynomial 0x04C11DB7. The array is static, so all
    /// instances share it and each construction refills it.
    /// </summary>
    class CRCTable {
        static uint[] CRCTab = new uint[256];

        internal CRCTable() {
            CRC32Init();
        }

        /// <summary>
        /// Each index is bit-reversed into the top byte, run through eight MSB-first shift/XOR
        /// steps, then reversed across 32 bits. For example, index 0 stays 0 throughout, so entry 0
        /// is 0.
        /// </summary>
        void CRC32Init() {
            uint uiPolynom = 0x04C11DB7;
            uint i;
            for (i = 0; i < 256; i++) {
                uint uiVal = Reverse(i, 8) << 24;
                for (int j = 0; j < 8; j++) {
                    if ((uiVal & 0x80000000) != 0)
                        uiVal = (uiVal << 1) ^ uiPolynom;
                    else
                        uiVal = (uiVal << 1);
                }
                CRCTab[i] = Reverse(uiVal, 32);
            }
        }

        /// <summary>
        /// Mirrors the low iBits bits and ignores higher ones. For example, Reverse(1, 8) moves bit
        /// 0 to bit 7, giving 0x80.
        /// </summary>
        static uint Reverse(uint uiValue, int iBits) {
            uint uiReversed = 0;

            for (int i = 0; i < iBits; i++)
                uiReversed = (uiReversed << 1) | ((uiValue >> i) & 1);

            return uiReversed;
        }

        /// <summary>
        /// The index must be below 256. CRCSum passes (sum &amp; 0xFF) ^ byte, which is at most
        /// 255. The setter writes to the shared static table and so affects every instance.
        /// </summary>
        public uint this[uint i] {
            get { return CRCTab[i]; }
            set { CRCTab[i] = value; }
        }
    }
}
