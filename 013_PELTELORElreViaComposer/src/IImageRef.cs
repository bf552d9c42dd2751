/*
 * Identifies an image by its image pool name and id; the extended form adds a project namespace
 * path.
 */
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    [ReleasedInterface]
    public interface IImageRef
    {
        string ImagepoolName { get; }
        String Id { get; }
    }

    [ReleasedInterface]
    public interface IImageRef2 : IImageRef
    {
        string ProjectNamespacePath { get; }
    }
}
