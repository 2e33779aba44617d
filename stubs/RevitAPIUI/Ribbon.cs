// Stand-in for Autodesk Revit's RevitAPIUI.dll (Revit cannot run here), only what WelraDex calls:
// the ribbon an application builds at startup. Nothing is drawn; the tabs, panels and push buttons
// made are recorded, so a host can show them.
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// What Revit hands an application at startup: the ribbon, and the application's events.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> panels = new Dictionary<string, List<RibbonPanel>>();

        /// <summary>
        /// Stand-in only (Revit builds it itself): the startup handle a host gives an application.
        /// </summary>
        public UIControlledApplication(ControlledApplication controlledApplication)
        {
            ControlledApplication = controlledApplication;
        }

        /// <summary>
        /// The application's events (ApplicationInitialized...).
        /// </summary>
        public ControlledApplication ControlledApplication { get; }

        /// <summary>
        /// Stand-in only (Revit draws them instead): the tabs made, in order, so a host can show the ribbon.
        /// </summary>
        public IList<string> RibbonTabNames { get; } = new List<string>();

        /// <summary>
        /// Makes a ribbon tab.
        /// </summary>
        public void CreateRibbonTab(string tabName)
        {
            RibbonTabNames.Add(tabName);
            panels[tabName] = new List<RibbonPanel>();
        }

        /// <summary>
        /// Makes a panel on a tab made before.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel(panelName);
            panels[tabName].Add(panel);
            return panel;
        }

        /// <summary>
        /// The panels of a tab, in the order they were made.
        /// </summary>
        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            return new List<RibbonPanel>(panels[tabName]);
        }
    }

    /// <summary>
    /// A panel of a ribbon tab, holding buttons.
    /// </summary>
    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The panel's name, shown under it.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Makes a button on the panel from its data.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            var data = (PushButtonData)itemData;
            var button = new PushButton(data.Name, data.Text, data.AssemblyName, data.ClassName);
            items.Add(button);
            return button;
        }

        /// <summary>
        /// The panel's buttons, in the order they were made.
        /// </summary>
        public IList<RibbonItem> GetItems()
        {
            return new List<RibbonItem>(items);
        }
    }

    /// <summary>
    /// What a ribbon item is made from.
    /// </summary>
    public abstract class RibbonItemData
    {
        internal RibbonItemData(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The item's name, unique on its panel.
        /// </summary>
        public string Name { get; }
    }

    /// <summary>
    /// What a push button is made from: the command class it runs, in which assembly.
    /// </summary>
    public class PushButtonData : RibbonItemData
    {
        /// <summary>
        /// The data of a push button that runs the IExternalCommand className of the assembly at assemblyName.
        /// </summary>
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        /// <summary>
        /// The text shown on the button.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The path of the assembly that holds the command.
        /// </summary>
        public string AssemblyName { get; set; }

        /// <summary>
        /// The full name of the command class.
        /// </summary>
        public string ClassName { get; set; }
    }

    /// <summary>
    /// An item on a ribbon panel.
    /// </summary>
    public class RibbonItem
    {
        internal RibbonItem(string name, string itemText)
        {
            Name = name;
            ItemText = itemText;
        }

        /// <summary>
        /// The item's name, unique on its panel.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The text shown on the item.
        /// </summary>
        public string ItemText { get; set; }
    }

    /// <summary>
    /// A button that runs an external command.
    /// </summary>
    public class PushButton : RibbonItem
    {
        internal PushButton(string name, string itemText, string assemblyName, string className) : base(name, itemText)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        /// <summary>
        /// The path of the assembly that holds the command.
        /// </summary>
        public string AssemblyName { get; }

        /// <summary>
        /// The full name of the command class.
        /// </summary>
        public string ClassName { get; }
    }
}
