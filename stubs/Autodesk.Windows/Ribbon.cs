// Stand-in for the ribbon framework of the maker's CAD program (Autodesk.Windows and the toolbar,
// tooltip and info center namespaces beside it). Plain classes that keep what they are given, with
// no WPF base class and no member of a WPF type (an image is held as object), so that the jobs that
// don't touch WPF run under Mono. SaveState and LoadState write and read back the quick access
// toolbar's items.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Internal.InfoCenter;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;

namespace Autodesk.Windows
{
    public class RibbonItem
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public bool IsVisible { get; set; } = true;
        public object Image { get; set; }
        public bool ShowImage { get; set; }
        public bool ShowText { get; set; }
    }

    public class RibbonCommandItem : RibbonItem
    {
    }

    public class RibbonButton : RibbonCommandItem
    {
    }

    public class RibbonSeparator : RibbonItem
    {
    }

    public class ApplicationMenuItem : RibbonButton
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonItemCollection : Collection<RibbonItem>
    {
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// The library's RibbonControl is a WPF control whose inherited UpdateLayout measures and
    /// arranges it. Here UpdateLayout does nothing, so nothing is laid out.
    /// </summary>
    public class RibbonControl
    {
        public Collection<RibbonTab> Tabs { get; } = new Collection<RibbonTab>();
        private RibbonTab activeTab;

        // A tab that has left the ribbon is no longer active.
        public RibbonTab ActiveTab
        {
            get { return Tabs.Contains(activeTab) ? activeTab : null; }
            set { activeTab = value; }
        }

        public bool IsMinimized { get; set; }
        public bool IsEnabled { get; set; } = true;

        public RibbonTab FindTab(string id)
        {
            return Tabs.FirstOrDefault(tab => tab.Id == id);
        }

        // Layout is the renderer's work, which is not rebuilt.
        public void UpdateLayout()
        {
        }
    }

    public class ApplicationMenu
    {
        public RibbonItem RecentDocumentsButton { get; } = new RibbonItem();
        public RibbonItem OpenDocumentsButton { get; } = new RibbonItem();
        public RibbonItem OptionsButton { get; } = new RibbonItem();
        public RibbonCommandItem ExitButton { get; } = new RibbonCommandItem();
        public bool IsDocumentViewButtonVisible { get; set; } = true;
        public bool IsDocumentGroupByButtonVisible { get; set; } = true;
        public MenuContent MenuContent { get; set; } = new MenuContent();
    }

    public class WindowHost
    {
        public IntPtr Handle { get; set; }
    }

    public static class ComponentManager
    {
        public static IntPtr ApplicationWindow { get; set; }
        public static ApplicationMenu ApplicationMenu { get; } = new ApplicationMenu();
        public static QuickAccessToolBar QuickAccessToolBar { get; } = new QuickAccessToolBar();
        public static InfoToolbar InfoCenterToolBar { get; } = new InfoToolbar();
        public static WindowHost InfoCenterToolBarHost { get; } = new WindowHost();

        public static string SaveState()
        {
            return new XElement("QuickAccessToolBar", QuickAccessToolBar.Items.Select(item => item is RibbonSeparator
                ? new XElement("Separator")
                : new XElement("Item", new XAttribute("Id", item.Id ?? ""), new XAttribute("Text", item.Text ?? ""))))
                .ToString(SaveOptions.DisableFormatting);
        }

        public static void LoadState(string state)
        {
            QuickAccessToolBar.Items.Clear();
            foreach (XElement element in XElement.Parse(state).Elements())
            {
                QuickAccessToolBar.Items.Add(element.Name == "Separator"
                    ? new RibbonSeparator()
                    : new RibbonButton { Id = (string)element.Attribute("Id"), Text = (string)element.Attribute("Text") });
            }
        }
    }
}

namespace Autodesk.Windows.ToolBars
{
    public enum QuickAccessStandardCommands
    {
    }

    public class QuickAccessToolBar
    {
        public QuickAccessStandardCommands DefaultCommands { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public bool IsEnabled { get; set; } = true;
        public bool IsShowMenuBarCommandVisible { get; set; } = true;
        public bool IsBelowRibbonCommandVisible { get; set; } = true;

        public void AddStandardItem(RibbonItem item)
        {
            Items.Add(item);
        }

        public void AddSeparatorBeforeItem(RibbonItem item)
        {
            Items.Insert(Items.IndexOf(item), new RibbonSeparator());
        }
    }
}

namespace Autodesk.Internal.Windows
{
    public class MenuContent
    {
        public RibbonItemCollection RecentDocuments { get; } = new RibbonItemCollection();
    }

    public class DocumentItem : RibbonItem
    {
        public string FullName { get; set; }
        public DateTime LastWriteTime { get; set; }
        public DateTime LastAccessTime { get; set; }
    }

    public class UriKey
    {
        public UriKey(Uri uri, string key)
        {
            Uri = uri;
            Key = key;
        }

        public Uri Uri { get; }
        public string Key { get; }
    }

    public class ToolTip
    {
        public UriKey ContentSource { get; set; }
        public bool IsHelpEnabled { get; set; }
        public bool IsOpen { get; private set; }

        public void Show()
        {
            IsOpen = true;
        }

        public void Close(bool immediately)
        {
            IsOpen = false;
        }
    }
}

namespace Autodesk.Private.Windows.ToolBars
{
    public class ToolBarSource
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class ToolBarControl
    {
        public ToolBarSource Source { get; } = new ToolBarSource();
    }
}

namespace Autodesk.Internal.InfoCenter
{
    public class InfoToolbarItemClickedEventArgs : EventArgs
    {
        public InfoToolbarItemClickedEventArgs(RibbonItem item)
        {
            Item = item;
        }

        public RibbonItem Item { get; }
        public bool Handled { get; set; }
    }

    public class RequestExchangeButtonUrlEventArgs : EventArgs
    {
        public string FullUrl { get; set; }
    }

    public class InfoToolbar : Autodesk.Private.Windows.ToolBars.ToolBarControl
    {
        public event EventHandler<InfoToolbarItemClickedEventArgs> InfoToolbarButtonClicked;
        public event EventHandler<RequestExchangeButtonUrlEventArgs> RequestExchangeButtonUrl;

        // Running an item is reported to the toolbar's subscribers as a click on it.
        public void Execute(RibbonItem item)
        {
            InfoToolbarButtonClicked?.Invoke(this, new InfoToolbarItemClickedEventArgs(item));
        }
    }
}
