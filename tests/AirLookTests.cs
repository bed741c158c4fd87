/*
 * These tests drive the Airlook host functions exposed on Module1 through raw pointers, each
 * against a fresh temporary folder that is set as the manager's data folder and deleted on
 * dispose. The constructor also empties the quick access toolbar and the recent documents on
 * ComponentManager, because those collections are static and would otherwise carry items from one
 * test into the next. Strings go in as unmanaged UTF-16 buffers made by Native, and strings the
 * caller must free come back through Take. Singleton hosts are made with their _Create function
 * and ended with _Release. Item and ribbon-bar hosts are built in place on memory from @new and
 * freed by their destructors.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using NativeTypes;
using Xunit;

namespace Tests
{
    public unsafe class AirLookTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps files such as the toolbar state or vault copies of
        /// one test out of every other test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly AirlookManager* manager;

        public AirLookTests()
        {
            Directory.CreateDirectory(folder);
            manager = Module1.AirlookManager_Create();
            // The data folder is set before any test runs, so whatever the manager writes there
            // lands in the per-test folder.
            Module1.AirlookManager_SetDataFolder(manager, Native(folder));
            ComponentManager.QuickAccessToolBar.Items.Clear();
            ComponentManager.ApplicationMenu.MenuContent.RecentDocuments.Clear();
        }

        public void Dispose()
        {
            Module1.AirlookManager_Release();
            Directory.Delete(folder, true);
        }

        private static char* Native(string text)
        {
            // The copy is null-terminated UTF-16, which is the form the char* parameters read.
            return (char*)Marshal.StringToHGlobalUni(text);
        }

        /// <summary>
        /// Reads a null-terminated string and then frees it with Module1.delete. A null pointer
        /// gives null. It is used only where the caller owns the result, such as GetActiveTab or
        /// GetServer; GetName and GetDataFolder are read with new string and not freed.
        /// </summary>
        private static string Take(char* text)
        {
            string value = text == null ? null : new string(text);
            Module1.delete(text);
            return value;
        }

        private string NewFile(string name)
        {
            // The file's content is its own name, so a test can tell which file a copy came from.
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, name);
            return path;
        }

        private static RibbonItemHost* ItemHost(RibbonItem item)
        {
            // Allocates sizeof(RibbonItemHost) bytes and runs the constructor in place on them.
            // The caller must free the result with a deleting destructor.
            return Module1.RibbonItemHost_Ctor((RibbonItemHost*)Module1.@new((ulong)sizeof(RibbonItemHost)), item);
        }

        [Fact]
        public void ModuleStartsOnLoadAndItsUnloadCountsOnce()
        {
            // These figures describe the state right after the assembly is loaded.
            Assert.Equal(1, Module1.Initialized);
            Assert.Equal(1, Module1.AppDomainCount);
            Assert.True(Module1.CrtStarted && Module1.NativeReady && Module1.PerProcessReady);
            Assert.Equal(2, Module1.LockRefCount);

            Module1.DomainUnload(null, EventArgs.Empty);
            // The second unload must change nothing: AppDomainCount stays at 0 and does not go
            // below it.
            Module1.DomainUnload(null, EventArgs.Empty);

            Assert.Equal(0, Module1.AppDomainCount);
            Assert.False(Module1.CrtStarted || Module1.NativeReady || Module1.PerProcessReady);
            Assert.Equal(0ul, Module1.__exit_list_size);
            Assert.False(Module1.IsLockInitialized());

            // A later load goes through the whole start again.
            Module1.ResetUninitialized();
            // ResetUninitialized has to come first; without it the module constructor sees the
            // module as still started.
            Module1.ModuleConstructor();
            Assert.Equal(1, Module1.AppDomainCount);
            Assert.True(Module1.CrtStarted && Module1.PerProcessReady && Module1.IsLockInitialized());
        }

        [Fact]
        public void LockIsSharedByEveryReferenceAndKeptUntilTheLast()
        {
            object lockObject = Module1.GetLockObject();
            int references = Module1.LockRefCount;

            // InitializeLock succeeds and adds one reference while returning the same object.
            Assert.True(Module1.InitializeLock());
            Assert.Same(lockObject, Module1.GetLockObject());
            Assert.Equal(references + 1, Module1.LockRefCount);
            // Dropping one reference leaves the object in place because the references counted
            // before this test are still held.
            Module1.UninitializeLock();
            Assert.Same(lockObject, Module1.GetLockObject());
        }

        [Fact]
        public void ManagerKeepsNameAndDataFolderAndReadsItsStrings()
        {
            Module1.AirlookManager_SetName(manager, Native("Simulation"));

            Assert.Equal("Simulation", new string(Module1.AirlookManager_GetName(manager)));
            Assert.Equal(folder, new string(Module1.AirlookManager_GetDataFolder(manager)));
            // String 0 of the manager is "Options".
            Assert.Equal("Options", new string(Module1.AirlookManager_GetString(manager, 0)));
        }

        [Fact]
        public void ReleaseNullsEverySingletonSoASecondReleaseIsHarmless()
        {
            Module1.ApplicationMenuHost_Create();
            Module1.QuickAccessToolBarHost_Create();
            Module1.ToolTipHost_Create();
            Module1.InfoCenterHost_Create();
            Module1.VaultHost_Create();
            // In the second round each instance is already null, so the release must not fail on
            // it.
            for (int round = 0; round < 2; round++)
            {
                Module1.ApplicationMenuHost_Release();
                Module1.QuickAccessToolBarHost_Release();
                Module1.ToolTipHost_Release();
                Module1.InfoCenterHost_Release();
                Module1.VaultHost_Release();
            }

            Assert.True(Module1.ApplicationMenuHost_GetInstance() == null && Module1.QuickAccessToolBarHost_GetInstance() == null
                && Module1.ToolTipHost_GetInstance() == null && Module1.InfoCenterHost_GetInstance() == null && Module1.VaultHost_GetInstance() == null);
        }

        [Fact]
        public void ApplicationMenuSetupAndRecentDocumentsWhoseIdsRestartAfterClear()
        {
            ApplicationMenuHost* menu = Module1.ApplicationMenuHost_Create();
            Module1.ApplicationMenuHost_Setup(menu);
            Module1.ApplicationMenuHost_AddRecentDocument(menu, Native(NewFile("a.cfz")));
            // This file is never created, so the entry is skipped. The assert below shows that
            // b.cfz then gets ID_RecentFile_1, not 2: ids count only the entries that were added,
            // and each entry's text is the file name without its folder.
            Module1.ApplicationMenuHost_AddRecentDocument(menu, Native(Path.Combine(folder, "missing.cfz")));
            Module1.ApplicationMenuHost_AddRecentDocument(menu, Native(NewFile("b.cfz")));
            RibbonItemCollection recent = ComponentManager.ApplicationMenu.MenuContent.RecentDocuments;

            Assert.Equal("Exit", ComponentManager.ApplicationMenu.ExitButton.Text);
            // Setup renames the exit button and hides the recent documents button.
            Assert.False(ComponentManager.ApplicationMenu.RecentDocumentsButton.IsVisible);
            Assert.Equal(new[] { "ID_RecentFile_0 a.cfz", "ID_RecentFile_1 b.cfz" }, recent.Select(item => item.Id + " " + item.Text));

            Module1.ApplicationMenuHost_ClearRecentDocuments(menu);
            // After the clear, numbering starts at 0 again, so b.cfz now gets ID_RecentFile_0.
            Module1.ApplicationMenuHost_AddRecentDocument(menu, Native(Path.Combine(folder, "b.cfz")));
            Assert.Equal("ID_RecentFile_0", Assert.Single(recent).Id);
            Module1.ApplicationMenuHost_Release();
        }

        [Fact]
        public void FindItemDescendsOnlyIntoMenuItems()
        {
            var nested = new RibbonButton { Id = "ID_Nested" };
            var menuItem = new ApplicationMenuItem { Id = "ID_Menu" };
            menuItem.Items.Add(nested);
            var items = new RibbonItemCollection { new RibbonButton { Id = "ID_First" }, menuItem };

            // The instance pointer is null here, so the search uses only the collection passed in.
            // It finds ID_Nested by going into the Items of an ApplicationMenuItem.
            Assert.Same(nested, Module1.ApplicationMenuImp_FindItem(null, items, "ID_Nested"));
            Assert.Null(Module1.ApplicationMenuImp_FindItem(null, items, "ID_None"));
        }

        [Fact]
        public void QuickAccessToolBarStateIsSavedAndLoadedBack()
        {
            QuickAccessToolBarHost* toolbar = Module1.QuickAccessToolBarHost_Create();
            RibbonItemHost* save = ItemHost(new RibbonButton { Id = "ID_Save", Text = "Save" });
            RibbonItemHost* open = ItemHost(new RibbonButton { Id = "ID_Open", Text = "Open" });
            Module1.QuickAccessToolBarHost_AddItem(toolbar, save);
            Module1.QuickAccessToolBarHost_AddItem(toolbar, open);
            // The separator goes between save and open. It has no Id, which is why null appears in
            // the expected sequence.
            Module1.QuickAccessToolBarHost_AddSeparatorBeforeItem(toolbar, open);

            Module1.QuickAccessToolBarHost_SaveState(toolbar);
            // The toolbar is emptied before the load, so every item asserted afterwards was
            // rebuilt from the saved state.
            ComponentManager.QuickAccessToolBar.Items.Clear();
            Module1.QuickAccessToolBarHost_LoadState(toolbar);

            Assert.Equal(new[] { "ID_Save", null, "ID_Open" }, ComponentManager.QuickAccessToolBar.Items.Select(item => item.Id));
            Assert.IsType<RibbonSeparator>(ComponentManager.QuickAccessToolBar.Items[1]);
            // Both hosts were built as RibbonItemHost by ItemHost, but here they are freed through
            // the RibbonButtonHost deleting destructor.
            Module1.RibbonButtonHost_DeletingDtor((RibbonButtonHost*)save, 1u);
            Module1.RibbonButtonHost_DeletingDtor((RibbonButtonHost*)open, 1u);
            Module1.QuickAccessToolBarHost_Release();
        }

        [Fact]
        public void MissingStateFileLeavesTheToolBarAsItIs()
        {
            QuickAccessToolBarHost* toolbar = Module1.QuickAccessToolBarHost_Create();
            RibbonItemHost* save = ItemHost(new RibbonButton { Id = "ID_Save" });
            Module1.QuickAccessToolBarHost_AddItem(toolbar, save);

            // Each test has its own new folder, so no saved state exists yet and the load must
            // leave the toolbar alone.
            Module1.QuickAccessToolBarHost_LoadState(toolbar);

            Assert.Equal("ID_Save", Assert.Single(ComponentManager.QuickAccessToolBar.Items).Id);
            Module1.RibbonItemHost_DeletingDtor(save, 1u);
            Module1.QuickAccessToolBarHost_Release();
        }

        [Fact]
        public void ToolTipShowsTheKeyOfItsXamlFileAndCloses()
        {
            ToolTipHost* host = Module1.ToolTipHost_Create();
            // Reads the host's first field as a GCRootToolTip pointer; this depends on that field
            // being at the start of ToolTipHost.
            Autodesk.Internal.Windows.ToolTip toolTip = Module1.GCRootToolTip_Get(*(GCRootToolTip**)host);
            string xaml = NewFile("tips.xaml");

            // Show opens the tooltip with help enabled. Its content source is the XAML file's URI
            // with the item id as the key.
            Module1.ToolTipHost_Show(host, Native(xaml), Native("ID_Save"));
            Assert.True(toolTip.IsOpen && toolTip.IsHelpEnabled);
            Assert.Equal(new Uri(xaml), toolTip.ContentSource.Uri);
            Assert.Equal("ID_Save", toolTip.ContentSource.Key);

            Module1.ToolTipHost_Close(host, true);
            Assert.False(toolTip.IsOpen);
            Module1.ToolTipHost_Release();
        }

        [Fact]
        public void InfoCenterRunsItsSecondItemAndHidesTheFirstTwo()
        {
            RibbonItemCollection items = ComponentManager.InfoCenterToolBar.Source.Items;
            items.Clear();
            foreach (string id in new[] { "ID_Search", "ID_Expand", "ID_Help" })
            {
                items.Add(new RibbonButton { Id = id });
            }
            RibbonItem clicked = null;
            // The handler records which item the host runs, as a click would.
            ComponentManager.InfoCenterToolBar.InfoToolbarButtonClicked += (sender, args) => clicked = args.Item;

            // The host runs the second item and hides the first two. ID_Help, the third, stays
            // visible.
            Module1.InfoCenterHost_ExecuteAndHideItems(Module1.InfoCenterHost_Create());

            Assert.Same(items[1], clicked);
            Assert.Equal(new[] { false, false, true }, items.Select(item => item.IsVisible));
            Module1.InfoCenterHost_Release();
        }

        [Fact]
        public void RibbonBarTabsAndState()
        {
            // The bar host is built in place; its first field is the RibbonBarImp pointer, which
            // the next line reads.
            RibbonBarHost* bar = Module1.RibbonBarHost_Ctor((RibbonBarHost*)Module1.@new((ulong)sizeof(RibbonBarHost)));
            RibbonControl ribbon = Module1.RibbonBarImp_GetRibbonControl(*(RibbonBarImp**)bar);
            Assert.IsType<CFDRibbonControl>(ribbon);
            foreach (string id in new[] { "Home", "Setup", "Results" })
            {
                ribbon.Tabs.Add(new RibbonTab { Id = id });
            }

            Module1.RibbonBarHost_SetActiveTab(bar, Native("Results"));
            Assert.Equal("Results", Take(Module1.RibbonBarHost_GetActiveTab(bar)));
            // The index is zero-based: Results is the third tab added, so its index is 2.
            Assert.Equal(2, Module1.RibbonBarHost_GetActiveTabIndex(bar));
            Module1.RibbonBarHost_SetActiveTabIndex(bar, 1);
            Assert.Equal("Setup", Take(Module1.RibbonBarHost_GetActiveTab(bar)));
            Module1.RibbonBarHost_SetTabTitle(bar, Native("Setup"), Native("Boundary conditions"));
            Assert.Equal("Boundary conditions", ribbon.Tabs[1].Title);
            Module1.RibbonBarHost_RemoveTab(bar, Native("Setup"));
            Assert.False(Module1.RibbonBarHost_HasTab(bar, Native("Setup")));
            // Removing the active tab leaves no active tab, reported as -1.
            Assert.Equal(-1, Module1.RibbonBarHost_GetActiveTabIndex(bar));
            Module1.RibbonBarHost_Minimize(bar);
            Assert.True(ribbon.IsMinimized);
            Module1.RibbonBarHost_Restore(bar);
            Module1.RibbonBarHost_SetEnabled(bar, false);
            // Restore undoes the minimize, and SetEnabled(false) then disables the bar without
            // minimizing it again.
            Assert.False(ribbon.IsMinimized || Module1.RibbonBarHost_IsEnabled(bar));
            Module1.RibbonBarHost_Clear(bar);
            Assert.Empty(ribbon.Tabs);
            // The destructor runs first and the memory is freed after it, matching the in-place
            // construction with @new.
            Module1.RibbonBarHost_Dtor(bar);
            Module1.delete(bar);
        }

        [Fact]
        public void VaultChecksInSelectsAndGetsFilesOfItsFolder()
        {
            string vaultFolder = Directory.CreateDirectory(Path.Combine(folder, "vault")).FullName;
            string localFolder = Directory.CreateDirectory(Path.Combine(folder, "local")).FullName;
            VaultHost* vault = Module1.VaultHost_Create();
            // The variable is cleared first so that a value already in the process environment
            // cannot make this first login succeed. With no vault folder, login fails and the
            // server is null.
            Environment.SetEnvironmentVariable("VAULT_FOLDER", null);
            Module1.VaultHost_LogIn(vault);
            Assert.False(Module1.VaultHost_IsLoggedIn(vault));
            Assert.True(Module1.VaultHost_GetServer(vault) == null);

            Environment.SetEnvironmentVariable("VAULT_FOLDER", vaultFolder);
            Module1.VaultHost_LogIn(vault);
            // The server reported is the vault folder path itself.
            Assert.Equal(vaultFolder, Take(Module1.VaultHost_GetServer(vault)));
            long folderId, fileId;
            char* name;
            // Entity 0 is the root folder, named "$"; its id is the folder used for check-ins.
            Assert.True(Module1.VaultHost_SelectEntity(vault, 0, &folderId, &name));
            Assert.Equal("$", Take(name));
            // File id 0 checks the file in as a new entry, which then becomes entity 1.
            Assert.True(Module1.VaultHost_CheckInFile(vault, Native(NewFile("a.cfz")), folderId, 0, Native("first")));
            Assert.True(Module1.VaultHost_SelectEntity(vault, 1, &fileId, &name));
            Assert.Equal("a.cfz", Take(name));
            File.WriteAllText(Path.Combine(folder, "a.cfz"), "second");
            Assert.True(Module1.VaultHost_CheckInFile(vault, Native(Path.Combine(folder, "a.cfz")), folderId, fileId, Native("second")));
            // An id that is not in the vault makes the check-in fail.
            Assert.False(Module1.VaultHost_CheckInFile(vault, Native(Path.Combine(folder, "a.cfz")), folderId, fileId + 1, Native("none")));

            char* localPath;
            // GetFile copies the latest version, "second", into the local folder and returns its
            // path. A name not in the vault returns null.
            Assert.Equal(Path.Combine(localFolder, "a.cfz"), Take(Module1.VaultHost_GetFile(vault, Native("a.cfz"), &localPath, Native(localFolder))));
            Assert.Equal("second", File.ReadAllText(Path.Combine(localFolder, "a.cfz")));
            Assert.True(Module1.VaultHost_GetFile(vault, Native("b.cfz"), &localPath, Native(localFolder)) == null);

            Module1.VaultHost_LogOut(vault);
            Assert.False(Module1.VaultHost_IsLoggedIn(vault));
            // After logout, entities can no longer be selected.
            Assert.False(Module1.VaultHost_SelectEntity(vault, 1, &fileId, &name));
            Module1.VaultHost_Release();
        }
    }
}
