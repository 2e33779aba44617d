// Stand-in for Autodesk Revit's RevitAPIUI.dll (Revit cannot run here), only what WelraDex calls.
// src/Extensions.cs imports Autodesk.Revit.UI.Events but uses none of its types; C# needs the
// namespace to hold at least one type, so it holds this one real type name, which nothing calls.
using System;

namespace Autodesk.Revit.UI.Events
{
    /// <summary>
    /// Raised while Revit is idle. Here only so that the namespace exists.
    /// </summary>
    public class IdlingEventArgs : EventArgs
    {
    }
}
