/*
 * Drives the shared application menu held by ComponentManager: it hides the standard buttons
 * (fully or minimally), loads the menu content from a XAML file and maintains the list of recent
 * documents. The Imp keeps no state of its own, and every method works on
 * ComponentManager.ApplicationMenu. Menu content must therefore be loaded before recent documents
 * are added or cleared. Setup reads a resource string through the AirlookManager instance, which
 * must exist by then.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using System.Xml.XPath;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using System.Windows.Markup;
using CrtImplementationDetails;
using NativeTypes;

internal unsafe partial class Module1
{
    internal static unsafe ApplicationMenuImp* ApplicationMenuImp_Ctor(ApplicationMenuImp* self)
    {
        return self;
    }

    internal static unsafe void ApplicationMenuImp_Dtor(ApplicationMenuImp* self)
    {
    }

    /// <summary>
    /// Bit 0 of flags also frees the memory; the destructor itself does nothing.
    /// </summary>
    internal static unsafe void* ApplicationMenuImp_DeletingDtor(ApplicationMenuImp* self, uint flags)
    {
        ApplicationMenuImp_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void ApplicationMenuImp_Setup(ApplicationMenuImp* self)
    {
        ApplicationMenu menu = ComponentManager.ApplicationMenu;
        menu.RecentDocumentsButton.IsVisible = false;
        menu.OpenDocumentsButton.IsVisible = false;
        menu.IsDocumentViewButtonVisible = false;
        // String 1 lands in AirlookManager's shared buffer and is copied into a managed string at
        // once, before any other call can overwrite it.
        menu.ExitButton.Text = new string(AirlookManager_GetString(AirlookManager_GetInstance(), 1));
    }

    internal static unsafe void ApplicationMenuImp_SetupMinimal(ApplicationMenuImp* self)
    {
        // Unlike Setup, this also hides the options, exit and group-by controls, and it leaves the
        // exit text unchanged.
        ApplicationMenu menu = ComponentManager.ApplicationMenu;
        menu.RecentDocumentsButton.IsVisible = false;
        menu.OpenDocumentsButton.IsVisible = false;
        menu.OptionsButton.IsVisible = false;
        menu.ExitButton.IsVisible = false;
        menu.IsDocumentViewButtonVisible = false;
        menu.IsDocumentGroupByButtonVisible = false;
    }

    internal static unsafe void ApplicationMenuImp_LoadMenuContent(ApplicationMenuImp* self, char* pszFile)
    {
        XmlTextReader reader = new XmlTextReader(new string(pszFile));
        try
        {
            // DTDs are refused before any reading starts.
            reader.DtdProcessing = DtdProcessing.Prohibit;
            // The XAML root must be a MenuContent or the cast throws; the reader is closed in
            // either case.
            ComponentManager.ApplicationMenu.MenuContent = (MenuContent)XamlReader.Load(reader);
        }
        finally
        {
            reader.Close();
        }
    }

    internal static unsafe void ApplicationMenuImp_AddRecentDocument(ApplicationMenuImp* self, char* pszFile)
    {
        // A path to a file that does not exist is dropped without an error.
        if (File.Exists(new string(pszFile)))
        {
            RibbonItemCollection recentDocuments = ComponentManager.ApplicationMenu.MenuContent.RecentDocuments;
            string fullName = new string(pszFile);
            DocumentItem document = new DocumentItem();
            document.FullName = fullName;
            document.Text = Path.GetFileName(fullName);
            document.LastWriteTime = File.GetLastWriteTime(fullName);
            document.LastAccessTime = File.GetLastAccessTime(fullName);
            // Ids follow the list size, so with two documents already listed the new one gets
            // ID_RecentFile_2; after ClearRecentDocuments the numbering starts again at 0.
            document.Id = "ID_RecentFile_" + recentDocuments.Count;
            recentDocuments.Add(document);
        }
    }

    internal static unsafe void ApplicationMenuImp_ClearRecentDocuments(ApplicationMenuImp* self)
    {
        ComponentManager.ApplicationMenu.MenuContent.RecentDocuments.Clear();
    }

    /// <summary>
    /// Searches depth first in list order. Each item is checked before its sub-items, and the first
    /// match wins. Returns null when no item at any depth has the id.
    /// </summary>
    internal static unsafe RibbonItem ApplicationMenuImp_FindItem(ApplicationMenuImp* self, RibbonItemCollection items, string id)
    {
        foreach (RibbonItem item in items)
        {
            if (item.Id == id)
            {
                return item;
            }
            ApplicationMenuItem menuItem = item as ApplicationMenuItem;
            if (menuItem != null)
            {
                RibbonItemCollection subItems = menuItem.Items;
                if (subItems.Count > 0)
                {
                    RibbonItem found = ApplicationMenuImp_FindItem(self, subItems, id);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
        }
        return null;
    }
}
