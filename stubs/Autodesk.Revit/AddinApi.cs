// Stand-in for the CAD host's add-in API. The host is a whole CAD program and is not rebuilt: this
// keeps the panels and push buttons an add-in gives it, in order, so that they can be listed.
// Result sits in Autodesk.Revit.DB, a namespace the add-in imports and nothing else here fills.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.Attributes
{
    public enum JournalingMode { NoCommandData }

    [AttributeUsage(AttributeTargets.Class)]
    public class JournalingAttribute : Attribute
    {
        public JournalingAttribute(JournalingMode mode)
        {
            Mode = mode;
        }

        public JournalingMode Mode { get; }
    }
}

namespace Autodesk.Revit.DB
{
    public enum Result { Succeeded }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.DB;

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class UIControlledApplication
    {
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            var panel = new RibbonPanel(panelName);
            Panels.Add(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public List<PushButtonData> Items { get; } = new List<PushButtonData>();

        public void AddItem(PushButtonData itemData)
        {
            Items.Add(itemData);
        }
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Name { get; }
        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
    }
}
