/*
 * Describes a hotkey by a key-code string and modifiers, and supports equality checks between such
 * descriptions.
 */
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.VisualObject;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Composer
{
    [ReleasedInterface]
    public interface IHotkeyVisuInfo : IEquatable<IHotkeyVisuInfo>
    {
        string KeyCodeCanonical { get; }
        HotkeyModifiers Modifiers { get; }
    }
}
