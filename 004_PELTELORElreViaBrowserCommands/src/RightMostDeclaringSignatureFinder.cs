namespace PELTELOR.ElreVia.BrowserCommands
{
    using PELTELOR.ElreVia.Core.LanguageModel;
    using System.Collections.Generic;

    /// <summary>
    /// Finds, in an access path, the rightmost part that is an instance of a function block or
    /// program: the instance that declares the rightmost operand. For "fb.st.x" with fb of a
    /// function block type and st of a structure type that is "fb"; a path without such a part is
    /// returned whole.
    /// </summary>
    internal sealed class RightMostDeclaringSignatureFinder
    {
        private RightMostDeclaringSignatureFinder()
        {
        }

        internal static RightMostDeclaringSignatureFinder Instance { get; } = new RightMostDeclaringSignatureFinder();

        internal string GetRightMostDeclaringSignatureInstancePath(IExpression exp, ISignature declaringSign, ICompileContext compileCtx)
        {
            return GetRightMostDeclaringSignatureInstancePath(exp, declaringSign, compileCtx, false);
        }

        /// <summary>
        /// With bOnlinePath the expression is an online instance path: its last part is a POU
        /// instance itself and is kept when it is one.
        /// </summary>
        internal string GetRightMostDeclaringSignatureInstancePath(IExpression exp, ISignature declaringSign, ICompileContext compileCtx, bool bOnlinePath)
        {
            if (exp == null)
                return string.Empty;
            if (bOnlinePath && IsPOUInstance(exp, compileCtx))
                return exp.ToString();

            var lefts = new List<IExpression>();
            IExpression cur = exp;
            while (true)
            {
                if (cur is ICompoAccessExpression compo)
                    cur = compo.Left;
                else if (cur is IIndexAccessExpression index)
                    cur = index.Var;
                else
                    break;
                lefts.Add(cur);
            }
            foreach (IExpression left in lefts)
            {
                if (IsPOUInstance(left, compileCtx))
                    return left.ToString();
            }
            return exp.ToString();
        }

        private static bool IsPOUInstance(IExpression exp, ICompileContext compileCtx)
        {
            var type = exp.Type as IUserdefType;
            if (type == null || compileCtx == null)
                return false;
            ISignature sign = compileCtx.GetSignatureById(type.SignatureId);
            return sign != null && (sign.POUType == Operator.FunctionBlock || sign.POUType == Operator.Program);
        }
    }
}
