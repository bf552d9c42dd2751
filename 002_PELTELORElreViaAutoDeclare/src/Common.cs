namespace PELTELOR.ElreVia.AutoDeclare
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;
  using PELTELOR.ElreVia.Core;
  using PELTELOR.ElreVia.Core.LanguageModel;
  using PELTELOR.ElreVia.Core.Objects;
  using PELTELOR.ElreVia.PlcLogicObject;
  using PELTELOR.ElreVia.Utilities;
  using System.IO;

  using PELTELOR.ElreVia.ApplicationObject;
  using PELTELOR.ElreVia.MethodObject;
  using PELTELOR.ElreVia.ActionObject;
  using PELTELOR.ElreVia.TransitionObject;
  using PELTELOR.ElreVia.POUObject;
  using PELTELOR.ElreVia.PropertyObject;

  /// <summary>
  /// Helpers that work out the application, POU and action context of an object and query the
  /// language model for it.
  /// </summary>
  internal static class Common
  {
    /// <summary>
    /// Returns the Guid of the closest ancestor that implements IPlcLogicObject.
    /// </summary>
    /// <param name="metaObject">The meta object to start from.</param>
    /// <returns>The Guid of the closest ancestor or Guid.Empty if there is none.</returns>
    public static System.Guid GetAncestorPlcLogicGuid(IMetaObjectStub metaObject)
    {
      // Each step loads the parent's stub; the start object itself is never tested, only its
      // ancestors.
      while (metaObject.ParentObjectGuid != System.Guid.Empty)
      {
        metaObject = APEnvironment.ObjectMgr.GetMetaObjectStub(metaObject.ProjectHandle, metaObject.ParentObjectGuid);
        if (typeof(IPlcLogicObject).IsAssignableFrom(metaObject.ObjectType))
        {
          return metaObject.ObjectGuid;
        }
      }
      return System.Guid.Empty;
    }

    /// <summary>
    /// Returns the Guid of the closest ancestor that implements IApplicationObject.
    /// </summary>
    /// <param name="metaObject">The meta object to start from.</param>
    /// <returns>The Guid of the closest ancestor or Guid.Empty if there is none.</returns>
    public static System.Guid GetAncestorApplicationGuid(IMetaObjectStub metaObject)
    {
      while (metaObject.ParentObjectGuid != System.Guid.Empty)
      {
        metaObject = APEnvironment.ObjectMgr.GetMetaObjectStub(metaObject.ProjectHandle, metaObject.ParentObjectGuid);
        if (typeof(IApplicationObject).IsAssignableFrom(metaObject.ObjectType))
        {
          return metaObject.ObjectGuid;
        }
      }
      return System.Guid.Empty;
    }

    /// <summary>
    /// Returns the name of the closest ancestor that implements IPOUObject.
    /// </summary>
    /// <param name="metaObject">The meta object to start from.</param>
    /// <returns>The name of the closest ancestor or an empty string if there is none.</returns>
    public static string GetAncestorPOUName(IMetaObjectStub metaObject)
    {
      // Returns the nearest POU ancestor, so a method inside a POU yields that POU's name.
      while (metaObject.ParentObjectGuid != System.Guid.Empty)
      {
        metaObject = APEnvironment.ObjectMgr.GetMetaObjectStub(metaObject.ProjectHandle, metaObject.ParentObjectGuid);
        if (typeof(IPOUObject).IsAssignableFrom(metaObject.ObjectType))
        {
          return metaObject.Name;
        }
      }
      return string.Empty;
    }

    /// <summary>
    /// Resolves aliases of a user defined type until a signature is found which is no alias.
    /// </summary>
    /// <param name="scope">The context scope.</param>
    /// <param name="type">The type.</param>
    /// <param name="originalSignature">Additionally outputs the original signature.</param>
    /// <returns>The resolved signature or null if the type could not be resolved.</returns>
    public static ISignature GetFullyResolvedSignature(IPrecompileScope2 scope, IType type,
        out ISignature originalSignature)
    {
      // Created only once an alias is met, so plain user types cost no allocation.
      HashSet<ISignature> recursionAvoidance = null;
      originalSignature = null;
      while (
        scope != null && type != null &&
        type.Class == TypeClass.UserType
        )
      {
        var utype = (IUserdefType2)type;
        var sig = scope.FindSignatureGlobal(utype.NameExpression);
        if (sig == null)
          return null;
        // Keeps the first signature found, i.e. the name the user wrote, even after following
        // aliases.
        originalSignature = originalSignature ?? sig;
        if (sig.GetFlag(SignatureFlag.IsAlias))
        {
          recursionAvoidance = recursionAvoidance ?? new HashSet<ISignature>();
          // A signature seen twice means the aliases form a cycle; returning null stops an endless
          // loop.
          if (!recursionAvoidance.Add(sig))
            return null;
          // An alias without members has no base type to follow.
          if (sig.All.Length == 0)
            return null;
          // The aliased type is looked up in the alias's own scope, since its name may only
          // resolve there.
          scope = scope.NewLocalScope(sig) as IPrecompileScope2;
          type = sig.All[0].Type;
        }
        else
        {
          return sig;
        }
      }
      // Reached when the type is not user defined or the scope could not be narrowed further.
      return null;
    }

    /// <summary>
    /// Returns the signature of an enumeration if the given type is an enumeration from which we can retrieve the values.
    /// </summary>
    /// <param name="scope">The context scope.</param>
    /// <param name="type">The type.</param>
    /// <param name="originalSignature">Retrieves the original signature of the type which might not be the enumeration in case of aliases.</param>
    /// <returns>The enumeration signature in case of success.</returns>
    public static ISignature TryGetEnumSignature(IPrecompileScope2 scope, IType type, out ISignature originalSignature)
    {
      var sig = GetFullyResolvedSignature(scope, type, out originalSignature);
      if (sig != null && sig.GetFlag(SignatureFlag.IsEnum))
        return sig;
      return null;
    }

    /// <summary>
    /// True when the signature's library must be referenced with its namespace; then stNamespace
    /// holds that namespace.
    /// </summary>
    public static bool IsQualifiedOnly(ISignature sign, IPreCompileContext12 pcc, out string stNamespace)
    {
      stNamespace = null;
      if (pcc == null)
        throw new ArgumentNullException("pcc");
      if (sign == null)
        throw new ArgumentNullException("sign");
      var libraryTable = pcc.LibraryTable as ILibraryTable4;
      if (libraryTable != null && !String.IsNullOrEmpty(sign.LibraryPath))
      {
        var qualifiedOnly = libraryTable.GetQualifiedOnlyRecursive(pcc, sign.LibraryPath);
        // A null result counts as not qualified-only.
        if (qualifiedOnly.HasValue && qualifiedOnly.Value)
        {
          stNamespace = libraryTable.GetLocalLibraryNamespaceRecursive(pcc, sign.LibraryPath);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Gets the list of possible enumeration values as text items.
    /// </summary>
    /// <param name="rootPcc">The root precompile context which has the library table from which to retrieve local namespaces.</param>
    /// <param name="typeScope">The scope of the enumeration type.</param>
    /// <param name="type">The enumeration type.</param>
    /// <returns>An array of text items.</returns>
    public static string[] TryGetEnumerationItems(IPreCompileContext rootPcc, IPrecompileScope2 typeScope, IType type)
    {
      if (rootPcc == null || type == null || typeScope == null)
        return null;
      ISignature originalSignature;
      var sig = TryGetEnumSignature(typeScope, type, out originalSignature);
      if (sig == null)
        return null;
      var stType = type.ToString();
      string stNamespace;
      if (IsQualifiedOnly(sig, rootPcc as IPreCompileContext12, out stNamespace))
      {
        // Uses the original name rather than the resolved enum, so an alias keeps the name the
        // user knows, prefixed with the library namespace.
        stType = stNamespace + '.' + originalSignature.OrgName;
      }
      // Each value is given as Type.Value, e.g. E_COLOR with RED and GREEN yields "E_COLOR.RED"
      // and "E_COLOR.GREEN".
      return sig.All.Select(v => stType + "."+v.OrgName).ToArray();
    }

    /// <summary>
    /// Determines whether the content has too many lines to be parsed for unknown identifiers.
    /// </summary>
    /// <param name="stContent">The content to be tested.</param>
    /// <returns>True if the content has at least the limit of lines.</returns>
    public static bool PlausabilityCheckFails(string stContent)
    {
      // At most 21 lines are read; the check fails once 20 or more lines are present, e.g. 19
      // lines pass and 20 fail.
      int nLimit = 20;
      StringReader sr = new StringReader(stContent);
      int i = 0;
      for (; i <= nLimit; ++i)
        if (sr.ReadLine() == null)
          break;
      return i >= nLimit;
    }

    private static IAutoDeclareContext TryGetAutoDeclareContextByProvider(IMetaObjectStub mo, out IAutoDeclareInformationProvider provider)
    {
      provider = null;

      // Objects that describe their own context take priority over the default ancestor search.
      if (typeof(IAutoDeclareInformationProvider).IsAssignableFrom(mo.ObjectType))
      {
        provider = APEnvironment.ObjectMgr.GetObjectToRead(mo.ProjectHandle, mo.ObjectGuid).Object as IAutoDeclareInformationProvider;
        IAutoDeclareContext ctx = provider.GetAutoDeclareContext();
        // A null action name is replaced by an empty string so callers can rely on a non-null
        // value.
        if (ctx.ActionName == null)
        {
          return new AutoDeclareContext()
          {
            ActionName = string.Empty,
            ApplicationGuid = ctx.ApplicationGuid,
            PouName = ctx.PouName
          };
        }
        return ctx;
      }
      return null;
    }

    private static IAutoDeclareContext GetDefaultAutoDeclareContext(IMetaObjectStub mo)
    {
      AutoDeclareContext defaultContext = new AutoDeclareContext();
      // Find the application where the IL text is defined.
      defaultContext.ApplicationGuid = GetAncestorApplicationGuid(mo);
      // In pure library projects there is no application, so then we need to use the POU's plc logic object as fallback
      if (defaultContext.ApplicationGuid == Guid.Empty)
        defaultContext.ApplicationGuid = GetAncestorPlcLogicGuid(mo);

      // Methods, actions and transitions are parsed as an action of their enclosing POU.
      if (typeof(IPOUMethodObject).IsAssignableFrom(mo.ObjectType)
        || typeof(IActionObject).IsAssignableFrom(mo.ObjectType)
        || typeof(ITransitionObject).IsAssignableFrom(mo.ObjectType))
      {
        defaultContext.ActionName = mo.Name;
        defaultContext.PouName = GetAncestorPOUName(mo);
      }
      else if (typeof(IPropertyAccessorObject).IsAssignableFrom(mo.ObjectType))
      {
        IPropertyAccessorObject accessor = (IPropertyAccessorObject)APEnvironment.ObjectMgr.GetObjectToRead(mo.ProjectHandle, mo.ObjectGuid).Object;
        IMetaObjectStub propertyStub = APEnvironment.ObjectMgr.GetMetaObjectStub(mo.ProjectHandle, mo.ParentObjectGuid);
        // Property accessors are named from get or set and the property name, e.g. a getter of
        // Speed gives "__getSpeed".
        defaultContext.ActionName = string.Format("__{0}{1}", accessor.IsGetAccessor ? "get" : "set", propertyStub.Name);
        defaultContext.PouName = GetAncestorPOUName(mo);
      }
      else
      {
        defaultContext.ActionName = string.Empty;
        // Any other object is treated as the POU itself, with no action.
        defaultContext.PouName = mo.Name;
      }
      return defaultContext;
    }

    /// <summary>
    /// Gets information about the declarations in an object with the provided content.
    /// </summary>
    /// <param name="nProjectHandle">The handle of the project containing the object.</param>
    /// <param name="objectGuid">The guid of the object containing the declaration.</param>
    /// <param name="stContent">The possibly changed declaration being extended by contextual informations.</param>
    /// <param name="stPOU">Returns the name of the POU being logically equal to the object guid parameter.</param>
    /// <param name="stAction">Returns the name of the action if the objectGuid identifies an action or transition.</param>
    /// <param name="provider">Outputs the auto declare information provider if the object guid belongs to one. Will be null in default case 
    /// where e.g. a POU is meant.</param>
    /// <param name="pcc">The precompile context based on the ApplicationGuid context information coming from the IAutoDeclareInformationProvider
    /// interfaces or determined by a default strategy.</param>
    /// <returns>Info about declared symbols.</returns>
    public static IDeclarationInfo[] GetDeclarationInfos(int nProjectHandle, Guid objectGuid, string stContent,
      out IAutoDeclareInformationProvider provider, out IPreCompileContext pcc, out string stPOU, out string stAction)
    {
      stAction = string.Empty;
      stPOU = string.Empty;

      var mo = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
      pcc = null;
      IAutoDeclareContext context = TryGetAutoDeclareContextByProvider(mo, out provider);
      if (context == null)
      {
        context = GetDefaultAutoDeclareContext(mo);
      }

      // Over-long content is not parsed and yields no declarations; out values stay empty.
      if (PlausabilityCheckFails(stContent))
      {
        return new IDeclarationInfo[0];
      }

      // Without a POU name there is nothing to declare into, so an empty result is returned.
      if (ContextIsInsufficient(context))
      {
        return new IDeclarationInfo[0];
      }

      stAction = context.ActionName;
      stPOU = context.PouName;
      pcc = APEnvironment.LanguageModelMgr.GetPrecompileContext(context.ApplicationGuid);
      // Null, unlike an empty array, signals that no precompile context exists for the
      // application.
      if (pcc == null)
        return null;
      return pcc.ParseForUnknownIdentifiers(stContent, stPOU, stAction);
    }

    private static bool ContextIsInsufficient(IAutoDeclareContext context)
    {
      return context == null || string.IsNullOrEmpty(context.PouName);
    }

    internal static Icon GetIcon(string stName)
    {
      return APEnvironment.Engine.ResourceManager.GetIcon(typeof(Common), String.Format("PELTELOR.ElreVia.AutoDeclare.Resources.{0}.ico", stName));
    }

    private class AutoDeclareContext : IAutoDeclareContext
    {
      public Guid ApplicationGuid { get; set; }

      public string PouName { get; set; }

      public string ActionName { get; set; }
    }
  }
}
