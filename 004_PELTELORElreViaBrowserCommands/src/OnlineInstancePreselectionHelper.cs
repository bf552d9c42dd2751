/*
 * Turns an expression selected in an editor into an online instance path, plus the expression's
 * type name, starting from the instance path held in the online state. The first identifier info
 * of the expression picks the rule. Local variables, a single identifier that is an action or
 * method or belongs to a signature, and dotted component access each build the path differently,
 * mostly by keeping or cutting the last segment of the current path. SplitInstancePath finds how
 * many leading segments of a path cannot be resolved as identifiers, so those can serve as a
 * prefix. Failures end with empty strings instead of exceptions.
 */
namespace PELTELOR.ElreVia.BrowserCommands
{
    using PELTELOR.ElreVia.Core.LanguageModel;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.GVLObject;
    using PELTELOR.ElreVia.OnlineUI;
    using PELTELOR.ElreVia.POUObject;
    using PELTELOR.ElreVia.PropertyObject;
    using System;
    using System.Linq;

    static class OnlineInstancePreselectionHelper
    {
        /// <summary>
        /// Looks up the preferred expression at the position itself; both outputs stay empty when
        /// the online state has no instance path or no expression or context is found.
        /// </summary>
        internal static void GetOnlinePreselection(ISourcePosition sourcePosition, OnlineState onlineState,
            out string stPreselectedType, out string stInstancePath)
        {
            stPreselectedType = stInstancePath = string.Empty;

            if (string.IsNullOrEmpty(onlineState.InstancePath))
                return;

            IExprement exprFound = APEnvironment.LanguageModelMgr.FindExpressionAtSourcePosition(sourcePosition, WhatToFind.PreferredExpression, out var pcc);
            if (pcc != null && exprFound != null)
            {
                GetOnlinePreselection(sourcePosition, exprFound, pcc, onlineState, out stPreselectedType, out stInstancePath);
            }
        }

        /// <summary>
        /// Only the first identifier info is used. The type name is set before the path is built,
        /// and any later exception is swallowed with the outputs as set so far. This includes a
        /// current path without a dot, where Substring with nLastDot of -1 throws; the type is then
        /// returned with an empty path.
        /// </summary>
        internal static void GetOnlinePreselection(ISourcePosition sourcePosition, IExprement exprement, IPreCompileContext pcc, OnlineState onlineState,
            out string stPreselectedType, out string stInstancePath)
        {
            stPreselectedType = stInstancePath = string.Empty;

            if (string.IsNullOrEmpty(onlineState.InstancePath))
                return;

            try
            {
                var identInfoList = pcc.GetIdentifierInfo(sourcePosition.ObjectGuid, exprement.ToString());
                if (identInfoList == null || identInfoList.Length == 0)
                    return;

                var identInfo = identInfoList[0];
                stPreselectedType = identInfo.Type.ToString();

                if (identInfo.Flags.HasFlag(IdentifierInfoFlag.LocalVariable))
                {
                    stInstancePath = GetInstancePathForLocalVariable(sourcePosition, onlineState, identInfo);
                }
                else
                {
                    // nLastDot marks the end of the parent path: for "A.B.C" it is 3, so
                    // Substring(0, nLastDot) gives "A.B".
                    int nLastDot = onlineState.InstancePath.LastIndexOf('.');
                    string stExprement = exprement.ToString();

                    // in case of THIS(^,SUPER^) indexOf gets 0 (from) and thus any SUPER correction
                    // would be void; simply let std replace and stop...
                    stExprement = stExprement.Replace("THIS^.", "");
                    stExprement = stExprement.Replace("SUPER^.", "");

                    if (stExprement.Equals("THIS") || stExprement.Equals("SUPER"))
                    {
                        // if stExprement is THIS or SUPER, onlinestate.instancepath (determined through SFC in the same editor)
                        // is the same as what will be found out here, therefore this short version:
                        stInstancePath = onlineState.InstancePath;
                    }
                    else if (stExprement.Length == 0)
                    {
                        // Reached when the expression was only a THIS^. or SUPER^. prefix, so the
                        // current path is used as is.
                        stInstancePath = onlineState.InstancePath;

                    }
                    else if (stExprement.IndexOf('.') < 0)
                    {
                        // it's an action or method
                        if (IsActionOrMethod(exprement))
                        {
                            stInstancePath = GetInstancePathForActionOrMethod(pcc, sourcePosition, onlineState, stExprement, nLastDot);
                        }
                        else if (identInfo.Signature != null)
                        {
                            // A plain identifier of a known signature is placed under that
                            // signature's name beside the current instance: path "A.B.C",
                            // signature name "P" and expression "m" give "A.B.P.m".
                            stInstancePath = onlineState.InstancePath.Substring(0, nLastDot) + "." + identInfo.Signature.OrgName + "." + stExprement;
                        }
                    }
                    else
                    {
                        stInstancePath = GetInstancePathForCompoAccess(pcc, sourcePosition, onlineState, identInfo, nLastDot, stExprement);
                    }
                }
            }
            catch
            {
                // nothing
            }
        }

        /// <summary>
        /// True only when the expression is an IExpression6 whose identifier belongs to a signature
        /// of kind Action or Method.
        /// </summary>
        private static bool IsActionOrMethod(IExprement exprement)
        {
            if (exprement is IExpression6 exp)
            {
                if (exp.IdentifierInfo?.ContainingSignature != null)
                {
                    return exp.IdentifierInfo.ContainingSignature.POUType == Operator.Action
                        || exp.IdentifierInfo.ContainingSignature.POUType == Operator.Method;
                }
            }
            return false;
        }

        /// <summary>
        /// If the current path without its prefix resolves to exactly one identifier whose
        /// signature is itself an action or method, the expression is placed beside it under the
        /// parent path. Otherwise it is appended below the current path, so "A.B.C" and "m" give
        /// "A.B.C.m".
        /// </summary>
        private static string GetInstancePathForActionOrMethod(IPreCompileContext pcc, ISourcePosition sourcePosition, OnlineState onlineState, string stExprement, int nLastDot)
        {
            SplitInstancePath(pcc, sourcePosition, onlineState.InstancePath,
                out var stDeviceAndApplicationPrefix,
                out var stInstancePathWithoutDeviceAndApplicationPrefix);

            var identInfoHeadReduced = pcc.GetIdentifierInfo(sourcePosition.ObjectGuid, stInstancePathWithoutDeviceAndApplicationPrefix);
            if (identInfoHeadReduced.Length == 1 && identInfoHeadReduced[0].Signature != null)
            {
                if (identInfoHeadReduced[0].Signature.POUType == Operator.Action
                    || identInfoHeadReduced[0].Signature.POUType == Operator.Method)
                {
                    // bisherige Selektion^ == Action / Method -> module or property calling action / method 
                    return onlineState.InstancePath.Substring(0, nLastDot) + "." + stExprement;
                }
            }
            return onlineState.InstancePath + "." + stExprement;
        }

        /// <summary>
        /// The online path is cut back by one segment when the edited object's parent is a POU, GVL
        /// or property object. Only the part of the identifier name after its first dot is
        /// appended: with path "A.B.C", such a parent and name "inst.x", the result is "A.B.x".
        /// </summary>
        private static string GetInstancePathForLocalVariable(ISourcePosition sourcePosition, OnlineState onlineState, IIdentifierInfo identInfo)
        {
            string stInstancePath = onlineState.InstancePath;

            var objectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(sourcePosition.ProjectHandle, sourcePosition.ObjectGuid);
            var pou = APEnvironment.ObjectMgr.GetMetaObjectStub(sourcePosition.ProjectHandle, objectStub.ParentObjectGuid);
            if (pou != null)
            {
                if (typeof(IPOUObject).IsAssignableFrom(pou.ObjectType)
                    || typeof(IGVLObject).IsAssignableFrom(pou.ObjectType)
                    || typeof(IPropertyObject).IsAssignableFrom(pou.ObjectType)
                    )
                {
                    // mache aus "App.Device.AktuellesPlugin.Diag.ConnectionPort"  --->"App.Device.AktuellesPlugin"
                    int nLastDot = onlineState.InstancePath.LastIndexOf('.');
                    stInstancePath = onlineState.InstancePath.Substring(0, nLastDot);
                }
            }

            // ignore trailing App.Device.AktuellesPlugin wenn in der selection "App.Device.AktuellesPlugin.x" steht ###
            int nIndexOfFirstDot = identInfo.Name.IndexOf('.');
            if (nIndexOfFirstDot < 0)
                return stInstancePath + "." + identInfo.Name;
            else
                return stInstancePath + "." + identInfo.Name.Substring(nIndexOfFirstDot + 1);

        }

        /// <summary>
        /// When bit 256 of the identifier flags is set, the expression goes directly after the
        /// prefix from SplitInstancePath, and the result begins with a dot if no prefix was found.
        /// Otherwise the expression replaces the last segment of the current path.
        /// </summary>
        private static string GetInstancePathForCompoAccess(IPreCompileContext pcc, ISourcePosition sourcePosition, OnlineState onlineState, IIdentifierInfo identInfo, int nLastDot, string stExprement)
        {
            SplitInstancePath(pcc, sourcePosition, onlineState.InstancePath,
                out var stDeviceAndApplicationPrefix,
                out var stInstancePathWithoutDeviceAndApplicationPrefix);
            if (256 == ((int)identInfo.Flags & 256))
            {
                return stDeviceAndApplicationPrefix + "." + stExprement;
            }
            else
            {
                return onlineState.InstancePath.Substring(0, nLastDot) + "." + stExprement;
            }
        }


        /// <summary>
        /// Always drops the first two segments, then drops one more at a time until the rest
        /// resolves to at least one identifier in the context; the dropped segments form the
        /// prefix. For "A.B.C.D" it tries "C.D", then "D". If none resolves, or the path has at
        /// most two segments, both outputs are empty.
        /// </summary>
        private static void SplitInstancePath(IPreCompileContext pcc, ISourcePosition sourcePosition, string stInstancePath, out string stDeviceAndApplicationPrefix, out string stInstancePathWithoutDeviceAndApplicationPrefix)
        {
            stDeviceAndApplicationPrefix = string.Empty;
            stInstancePathWithoutDeviceAndApplicationPrefix = string.Empty;

            string[] stInstancePathSplit = stInstancePath.Split('.');
            int nStart = Math.Min(2, stInstancePathSplit.Length);
            bool bFoundValidInstancePath = false;
            while (!bFoundValidInstancePath && nStart < stInstancePathSplit.Length)
            {
                stInstancePathWithoutDeviceAndApplicationPrefix = string.Join(".",
                    stInstancePathSplit, nStart, stInstancePathSplit.Length - nStart);

                var identInfoHead = pcc.GetIdentifierInfo(sourcePosition.ObjectGuid, stInstancePathWithoutDeviceAndApplicationPrefix);
                bFoundValidInstancePath = identInfoHead != null && identInfoHead.Length > 0;
                if (!bFoundValidInstancePath)
                    nStart++;
            }
            if (bFoundValidInstancePath)
            {
                stDeviceAndApplicationPrefix = string.Join(".", stInstancePathSplit, 0, nStart);
            }
            else
            {
                stInstancePathWithoutDeviceAndApplicationPrefix = string.Empty;
            }
        }

    }
}
