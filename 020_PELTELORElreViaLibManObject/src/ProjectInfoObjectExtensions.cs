namespace PELTELOR.ElreVia.LibManObject
{
    using PELTELOR.ElreVia.ProjectInfoObject;

    /// <summary>
    /// This static class is meant to add (GET) methods to objects of type <see cref="PELTELOR.ElreVia.ProjectInfoObject.IProjectInfoObject"/>.
    /// </summary>
    public static class ProjectInfoObjectExtensions
    {
        /// <summary>
        /// The name of the property <c>IsExternallyImplemented</c> (TYPE <c>BOOL</c>) in the project info of symbolconfiguration files.
        /// </summary>
        /// <remarks>Introduced in CmpLibMgr (Service) 3.5.16.20.</remarks>
        public const string NamePropertyIsExternallyImplemented = "IsExternallyImplemented";

        /// <summary>
        /// Returns the value of an existent entry <paramref name="name"/> in project info <paramref name="projectInfoObject"/>, if its type is <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The type of the value if it exists.</typeparam>
        /// <param name="projectInfoObject">The source project info object.</param>
        /// <param name="name">The name of the value to retrieve.</param>
        /// <returns>The found value.</returns>
        /// <remarks>If the value does not exist or if its type does not match, e.g. the value is <c>null</c>, then result is the default value of <typeparamref name="T"/>.</remarks>
        public static T TryGetTypedValue<T>(this IProjectInfoObject projectInfoObject, string name)
        {
            // A missing entry and an entry of the wrong type both give default(T).
            if (projectInfoObject.ContainsValue(name))
            {
                object value = projectInfoObject.GetValue(name);

                if (value is T t)
                    return t;
            }

            return default;
        }

        /// <summary>
        /// Is the onject file externally implemented.
        /// </summary>
        /// <param name="self">The object file is application the method on.</param>
        /// <returns>The value for the external implementation.</returns>
        public static bool? IsExternallyImplemented(this IProjectInfoObject self)
        {
            // A null result means the property is absent or not a boolean, which is different from
            // an explicit false.
            return TryGetTypedValue<bool?>(self, NamePropertyIsExternallyImplemented);
        }
    }
}
