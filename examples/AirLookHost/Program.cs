// Plays the native host program of the UI module: creates the manager and the hosts, runs the jobs
// that run without WPF on the input it is given, prints what each returned, then releases them.
// Usage: AirLookHost <name> <data folder> <tooltip xaml> <tab,tab,...> <recent document>...
// The vault is the folder that VAULT_FOLDER names.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using NativeTypes;

/// <summary>
/// Unsafe, because it holds and passes the module's native pointers directly.
/// </summary>
unsafe class Program
{
    /// <summary>
    /// Copies the text into unmanaged HGlobal memory as a null-terminated UTF-16 string, the form
    /// the module's char* parameters read.
    /// </summary>
    static char* Native(string text)
    {
        return (char*)Marshal.StringToHGlobalUni(text);
    }

    // Strings the module returns are the host's to delete.
    static string Take(char* text)
    {
        // A null result prints as (null), and there is nothing to delete.
        if (text == null)
        {
            return "(null)";
        }
        // The copy must come before delete, because once the buffer is released its characters can
        // no longer be read.
        string value = new string(text);
        Module1.delete(text);
        return value;
    }

    /// <summary>
    /// Separators print as |, and other items print as Id, then Text after a space. For example, a
    /// button with Id ID_Save and Text Save followed by a separator gives "ID_Save Save, |".
    /// </summary>
    static string List(RibbonItemCollection items)
    {
        return string.Join(", ", items.Select(item => item is RibbonSeparator ? "|" : item.Id + (item.Text != null ? " " + item.Text : "")));
    }

    static void Main(string[] args)
    {
        AirlookManager* manager = Module1.AirlookManager_Create();
        Module1.AirlookManager_SetName(manager, Native(args[0]));
        Module1.AirlookManager_SetDataFolder(manager, Native(args[1]));
        // GetName and GetDataFolder results are read with new string rather than Take, so they are
        // never passed to delete.
        Console.WriteLine("manager: name={0} data folder={1}", new string(Module1.AirlookManager_GetName(manager)), new string(Module1.AirlookManager_GetDataFolder(manager)));

        ApplicationMenuHost* menu = Module1.ApplicationMenuHost_Create();
        Module1.ApplicationMenuHost_Setup(menu);
        // Every argument from index 4 on is a recent document. args[4] is also the file checked
        // into the vault further down, so at least five arguments are needed.
        foreach (string document in args.Skip(4))
        {
            Module1.ApplicationMenuHost_AddRecentDocument(menu, Native(document));
        }
        Console.WriteLine("application menu: exit text={0} recent documents: {1}", ComponentManager.ApplicationMenu.ExitButton.Text, List(ComponentManager.ApplicationMenu.MenuContent.RecentDocuments));

        QuickAccessToolBarHost* toolbar = Module1.QuickAccessToolBarHost_Create();
        // Item hosts are made in two steps: raw memory of sizeof(RibbonItemHost) from @new, then
        // RibbonItemHost_Ctor on it. They are destroyed with RibbonItemHost_DeletingDtor at the
        // end.
        RibbonItemHost* save = (RibbonItemHost*)Module1.@new((ulong)sizeof(RibbonItemHost));
        RibbonItemHost* open = (RibbonItemHost*)Module1.@new((ulong)sizeof(RibbonItemHost));
        Module1.RibbonItemHost_Ctor(save, new RibbonButton { Id = "ID_Save", Text = "Save" });
        Module1.RibbonItemHost_Ctor(open, new RibbonButton { Id = "ID_Open", Text = "Open" });
        Module1.QuickAccessToolBarHost_AddItem(toolbar, save);
        Module1.QuickAccessToolBarHost_AddItem(toolbar, open);
        // The separator goes in after both items are added, because it is placed before an item
        // that must already be on the toolbar.
        Module1.QuickAccessToolBarHost_AddSeparatorBeforeItem(toolbar, open);
        Console.WriteLine("quick access toolbar: {0}", List(ComponentManager.QuickAccessToolBar.Items));
        // Save, clear and load are a round trip: if the state comes back, the second listing
        // matches the first.
        Module1.QuickAccessToolBarHost_SaveState(toolbar);
        ComponentManager.QuickAccessToolBar.Items.Clear();
        Module1.QuickAccessToolBarHost_LoadState(toolbar);
        Console.WriteLine("quick access toolbar after save, clear and load: {0}", List(ComponentManager.QuickAccessToolBar.Items));

        ToolTipHost* toolTip = Module1.ToolTipHost_Create();
        // The ToolTip is fetched before Show through the host's first field, so the same object
        // can be checked for IsOpen both after Show and after Close.
        Autodesk.Internal.Windows.ToolTip shown = Module1.GCRootToolTip_Get(*(GCRootToolTip**)toolTip);
        Module1.ToolTipHost_Show(toolTip, Native(args[2]), Native("ID_Save"));
        Console.Write("tooltip: shown={0} content={1}#{2}", shown.IsOpen, shown.ContentSource.Uri, shown.ContentSource.Key);
        Module1.ToolTipHost_Close(toolTip, true);
        Console.WriteLine(" after close={0}", shown.IsOpen);

        // The framework fills the info center toolbar; here the host does.
        var infoItems = ComponentManager.InfoCenterToolBar.Source.Items;
        // The items go in before InfoCenterHost_Create and ExecuteAndHideItems run, so they are on
        // the toolbar when the host works on it.
        foreach (string id in new[] { "ID_Search", "ID_Expand", "ID_Help" })
        {
            infoItems.Add(new RibbonButton { Id = id });
        }
        InfoCenterHost* infoCenter = Module1.InfoCenterHost_Create();
        Module1.InfoCenterHost_ExecuteAndHideItems(infoCenter);
        Console.WriteLine("info center: {0}", string.Join(", ", infoItems.Select(item => item.Id + (item.IsVisible ? " shown" : " hidden"))));

        StatusBarHost* statusBar = Module1.StatusBarHost_Create(null);
        // The bar host is built in place on @new memory. Its first field is the RibbonBarImp
        // pointer read on the next line, through which tabs are added straight to the ribbon
        // control.
        RibbonBarHost* ribbonBar = Module1.RibbonBarHost_Ctor((RibbonBarHost*)Module1.@new((ulong)sizeof(RibbonBarHost)));
        RibbonControl ribbon = Module1.RibbonBarImp_GetRibbonControl(*(RibbonBarImp**)ribbonBar);
        foreach (string tab in args[3].Split(','))
        {
            ribbon.Tabs.Add(new RibbonTab { Id = tab, Title = tab });
        }
        // tabs[1] is read next, so args[3] must name at least two tabs, or indexing throws
        // IndexOutOfRangeException.
        string[] tabs = args[3].Split(',');
        Module1.RibbonBarHost_SetActiveTab(ribbonBar, Native(tabs[1]));
        // The active tab's name goes through Take because returned strings belong to the host to
        // delete.
        Console.Write("ribbon: has {0}={1} active={2} index={3}", tabs[0], Module1.RibbonBarHost_HasTab(ribbonBar, Native(tabs[0])),
            Take(Module1.RibbonBarHost_GetActiveTab(ribbonBar)), Module1.RibbonBarHost_GetActiveTabIndex(ribbonBar));
        // For args[3] "Home,View", these calls make View active, switch to index 0, rename Home's
        // title to Renamed, and then remove Home.
        Module1.RibbonBarHost_SetActiveTabIndex(ribbonBar, 0);
        Module1.RibbonBarHost_SetTabTitle(ribbonBar, Native(tabs[0]), Native("Renamed"));
        Console.Write(" | after index 0: active={0} title={1}", Take(Module1.RibbonBarHost_GetActiveTab(ribbonBar)), ribbon.Tabs[0].Title);
        Module1.RibbonBarHost_RemoveTab(ribbonBar, Native(tabs[0]));
        Console.Write(" | after remove: tabs={0} active index={1}", string.Join(",", ribbon.Tabs.Select(tab => tab.Id)), Module1.RibbonBarHost_GetActiveTabIndex(ribbonBar));
        Module1.RibbonBarHost_Minimize(ribbonBar);
        Console.Write(" | minimized={0}", ribbon.IsMinimized);
        Module1.RibbonBarHost_Restore(ribbonBar);
        Module1.RibbonBarHost_SetEnabled(ribbonBar, false);
        Console.Write(" | restored minimized={0} enabled={1}", ribbon.IsMinimized, Module1.RibbonBarHost_IsEnabled(ribbonBar));
        Module1.RibbonBarHost_Refresh(ribbonBar);
        Module1.RibbonBarHost_Clear(ribbonBar);
        Console.WriteLine(" | after clear: tabs={0}", ribbon.Tabs.Count);

        VaultHost* vault = Module1.VaultHost_Create();
        Module1.VaultHost_LogIn(vault);
        Console.Write("vault: logged in={0} server={1}", Module1.VaultHost_IsLoggedIn(vault), Take(Module1.VaultHost_GetServer(vault)));
        long folderId;
        char* folderName;
        // Kind 0 selects a folder. Its id and name are used only when the call returns true, and
        // the folder id is then the target of the check-in.
        if (Module1.VaultHost_SelectEntity(vault, 0, &folderId, &folderName))
        {
            Console.Write(" | folder {0} ({1})", Take(folderName), folderId);
            Console.Write(" | check in {0}: {1}", args[4], Module1.VaultHost_CheckInFile(vault, Native(args[4]), folderId, 0, Native("first version")));
            long fileId;
            char* fileName;
            if (Module1.VaultHost_SelectEntity(vault, 1, &fileId, &fileName))
            {
                string name = Take(fileName);
                Console.Write(" | file {0} ({1})", name, fileId);
                // The file is fetched into the data folder given in args[1], passing null for the
                // second argument.
                Console.Write(" | get into {0}: {1}", args[1], Take(Module1.VaultHost_GetFile(vault, Native(name), null, Native(args[1]))));
            }
        }
        // Log out runs only after a successful log in, whichever way the selections went.
        if (Module1.VaultHost_IsLoggedIn(vault))
        {
            Module1.VaultHost_LogOut(vault);
            Console.Write(" | after logout: logged in={0}", Module1.VaultHost_IsLoggedIn(vault));
        }
        Console.WriteLine();

        Module1.RibbonItemHost_DeletingDtor(save, 1u);
        Module1.RibbonItemHost_DeletingDtor(open, 1u);
        // The bar host is torn down as it was built, Dtor then delete, while the item hosts and
        // the status bar each use one DeletingDtor call.
        Module1.RibbonBarHost_Dtor(ribbonBar);
        Module1.delete(ribbonBar);
        Module1.StatusBarHost_DeletingDtor(statusBar, 1u);
        // The singleton hosts are released in reverse order of creation, with the manager last.
        // GetInstance returning null then shows that the manager is gone.
        Module1.VaultHost_Release();
        Module1.InfoCenterHost_Release();
        Module1.ToolTipHost_Release();
        Module1.QuickAccessToolBarHost_Release();
        Module1.ApplicationMenuHost_Release();
        Module1.AirlookManager_Release();
        Console.WriteLine("released: manager={0}", Module1.AirlookManager_GetInstance() == null);
    }
}
