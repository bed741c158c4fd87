/*
 * Builds and saves the quick access toolbar held by ComponentManager. A single
 * QuickAccessToolBarHost, made by Create and kept in s_quickAccessToolBarHost, points to a
 * QuickAccessToolBarImp whose only field is a GC handle to the state file's name. Host methods
 * forward to the Imp and do nothing, or return false, when it is null. The Imp adds its own
 * buttons, or items taken from a RibbonItemHost's GC handle. LoadState and SaveState move
 * ComponentManager's state string to and from a file in AirlookManager's data folder, so
 * AirlookManager must exist with its folder set first.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.XPath;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;

using CrtImplementationDetails;
using NativeTypes;

internal partial class Module1
{
    internal static unsafe void QuickAccessToolBarHost_Release()
    {
        if (s_quickAccessToolBarHost != null)
        {
            // The deleting destructor with flag 1 destroys the Imp and frees the host block in one
            // call.
            QuickAccessToolBarHost_DeletingDtor(s_quickAccessToolBarHost, 1u);
        }
        s_quickAccessToolBarHost = null;
    }

    internal static unsafe void* QuickAccessToolBarHost_DeletingDtor(QuickAccessToolBarHost* self, uint flags)
    {
        // The Imp is destroyed inline here rather than through QuickAccessToolBarHost_Dtor; both
        // do the same work on it.
        QuickAccessToolBarImp* imp = *(QuickAccessToolBarImp**)self;
        if (imp != null)
        {
            QuickAccessToolBarImp_Dtor(imp);
            delete(imp);
        }
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe QuickAccessToolBarHost* s_quickAccessToolBarHost;

    internal static unsafe QuickAccessToolBarHost* QuickAccessToolBarHost_Create()
    {
        // The block is allocated, constructed and stored as the single instance in one step.
        s_quickAccessToolBarHost = QuickAccessToolBarHost_Ctor((QuickAccessToolBarHost*)@new((ulong)sizeof(QuickAccessToolBarHost)));
        return s_quickAccessToolBarHost;
    }

    internal static unsafe QuickAccessToolBarHost* QuickAccessToolBarHost_GetInstance()
    {
        return s_quickAccessToolBarHost;
    }

    internal static unsafe QuickAccessToolBarHost* QuickAccessToolBarHost_Ctor(QuickAccessToolBarHost* self)
    {
        *(QuickAccessToolBarImp**)self = null;
        // A throw from the Imp constructor, for example while it allocates its GC handle, frees
        // the memory in the finally and leaves the Imp slot null.
        QuickAccessToolBarImp* memory = (QuickAccessToolBarImp*)@new((ulong)sizeof(QuickAccessToolBarImp));
        bool impConstructed = false;
        QuickAccessToolBarImp* imp;
        try
        {
            if (memory != null)
            {
                imp = QuickAccessToolBarImp_Ctor(memory);
                impConstructed = true;
            }
            else
            {
                imp = null;
                impConstructed = true;
            }
        }
        finally
        {
            if (!impConstructed)
            {
                delete(memory);
            }
        }
        *(QuickAccessToolBarImp**)self = imp;
        return self;
    }

    internal static unsafe void QuickAccessToolBarHost_Dtor(QuickAccessToolBarHost* self)
    {
        QuickAccessToolBarImp* imp = *(QuickAccessToolBarImp**)self;
        if (imp != null)
        {
            QuickAccessToolBarImp_Dtor(imp);
            delete(imp);
        }
    }

    internal static unsafe void* QuickAccessToolBarImp_DeletingDtor(QuickAccessToolBarImp* self, uint flags)
    {
        QuickAccessToolBarImp_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void QuickAccessToolBarHost_AddItem(QuickAccessToolBarHost* self, RibbonItemHost* itemHost)
    {
        QuickAccessToolBarImp* imp = *(QuickAccessToolBarImp**)self;
        if (imp != null)
        {
            // The RibbonItemHost's Imp carries a GC handle to the managed item, and the item
            // object itself is passed on to the toolbar.
            RibbonItem item = RibbonItemImp_GetItem(RibbonItemHost_GetImp(itemHost));
            QuickAccessToolBarImp_AddItem(imp, item);
        }
    }

    internal static unsafe void QuickAccessToolBarHost_AddSeparatorBeforeItem(QuickAccessToolBarHost* self, RibbonItemHost* itemHost)
    {
        QuickAccessToolBarImp* imp = *(QuickAccessToolBarImp**)self;
        if (imp != null)
        {
            RibbonItem item = RibbonItemImp_GetItem(RibbonItemHost_GetImp(itemHost));
            QuickAccessToolBarImp_AddSeparatorBeforeItem(imp, item);
        }
    }

    internal static unsafe void QuickAccessToolBarHost_AddShareButton(QuickAccessToolBarHost* self, char* text)
    {
        QuickAccessToolBarImp* imp = *(QuickAccessToolBarImp**)self;
        if (imp != null)
        {
            // The Imp copies text into a managed string, so the caller keeps ownership of its
            // buffer.
            QuickAccessToolBarImp_AddShareButton(imp, text);
        }
    }

    internal static unsafe void QuickAccessToolBarHost_AddStandardButtons(QuickAccessToolBarHost* self)
    {
        QuickAccessToolBarImp* imp = *(QuickAccessToolBarImp**)self;
        if (imp != null)
        {
            QuickAccessToolBarImp_AddStandardButtons(imp);
        }
    }

    internal static unsafe void QuickAccessToolBarHost_LoadState(QuickAccessToolBarHost* self)
    {
        QuickAccessToolBarImp* imp = *(QuickAccessToolBarImp**)self;
        if (imp != null)
        {
            QuickAccessToolBarImp_LoadState(imp);
        }
    }

    internal static unsafe void QuickAccessToolBarHost_SaveState(QuickAccessToolBarHost* self)
    {
        QuickAccessToolBarImp* imp = *(QuickAccessToolBarImp**)self;
        if (imp != null)
        {
            QuickAccessToolBarImp_SaveState(imp);
        }
    }

    internal static unsafe void QuickAccessToolBarHost_SetEnabled(QuickAccessToolBarHost* self, [MarshalAs(UnmanagedType.U1)] bool bEnabled)
    {
        QuickAccessToolBarImp* imp = *(QuickAccessToolBarImp**)self;
        if (imp != null)
        {
            QuickAccessToolBarImp_SetEnabled(imp, bEnabled);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool QuickAccessToolBarHost_IsEnabled(QuickAccessToolBarHost* self)
    {
        QuickAccessToolBarImp* imp = *(QuickAccessToolBarImp**)self;
        if (imp != null)
        {
            return QuickAccessToolBarImp_IsEnabled(imp);
        }
        // With no Imp the toolbar is reported as disabled.
        return false;
    }

    /// <summary>
    /// The saved state is kept under this file name in the data folder.
    /// </summary>
    internal static unsafe QuickAccessToolBarImp* QuickAccessToolBarImp_Ctor(QuickAccessToolBarImp* self)
    {
        // Alloc makes an empty handle and Set then points it at the file name, so the slot holds a
        // valid handle before any target is stored.
        GCRootString_Alloc((GCRootString*)self);
        GCRootString_Set((GCRootString*)self, "QuickAccessToolBar.xml");
        return self;
    }

    internal static unsafe void QuickAccessToolBarImp_Dtor(QuickAccessToolBarImp* self)
    {
        // Freeing the handle lets the file-name string be collected; the Imp memory itself is
        // freed by the caller.
        GCRootString_Free((GCRootString*)self);
    }

    internal static unsafe void QuickAccessToolBarImp_AddShareButton(QuickAccessToolBarImp* self, char* text)
    {
        // Sets the default command set to the value 7 before the share button is added.
        ComponentManager.QuickAccessToolBar.DefaultCommands = (QuickAccessStandardCommands)7;
        RibbonButton shareButton = new RibbonButton();
        shareButton.Text = new string(text);
        shareButton.Id = "ID_SaveShareFile";
        BitmapImage image = new BitmapImage();
        // BeginInit and EndInit bracket the UriSource change, so the image loads once, from the
        // pack URI in the AirLookResources assembly.
        image.BeginInit();
        image.UriSource = new Uri("pack://application:,,,/AirLookResources;component/QAT/AppMenu-SaveAs_Share_16.ico", UriKind.RelativeOrAbsolute);
        image.EndInit();
        shareButton.Image = image;
        shareButton.ShowImage = true;
        // With ShowText false only the icon shows on the toolbar.
        shareButton.ShowText = false;
        ComponentManager.QuickAccessToolBar.AddStandardItem(shareButton);
        ComponentManager.QuickAccessToolBar.IsShowMenuBarCommandVisible = false;
    }

    internal static unsafe void QuickAccessToolBarImp_AddStandardButtons(QuickAccessToolBarImp* self)
    {
        // Sets the default commands to 0, where AddShareButton sets 7; whichever of the two runs
        // last decides the value.
        ComponentManager.QuickAccessToolBar.DefaultCommands = (QuickAccessStandardCommands)0;
        RibbonButton optionsButton = new RibbonButton();
        // Each GetString call refills AirlookManager's single string buffer, so each result is
        // copied into a managed string at once.
        optionsButton.Text = new string(AirlookManager_GetString(AirlookManager_GetInstance(), 0));
        optionsButton.Id = "ID_Options";
        optionsButton.Description = new string(AirlookManager_GetString(AirlookManager_GetInstance(), 0));
        BitmapImage optionsImage = new BitmapImage();
        optionsImage.BeginInit();
        optionsImage.UriSource = new Uri("pack://application:,,,/AirLookResources;component/QAT/UJM_Options_16.ico", UriKind.RelativeOrAbsolute);
        optionsImage.EndInit();
        optionsButton.Image = optionsImage;
        optionsButton.ShowImage = true;
        optionsButton.ShowText = false;
        ComponentManager.QuickAccessToolBar.AddStandardItem(optionsButton);

        RibbonButton exitButton = new RibbonButton();
        // Unlike the options button, the exit button's text and description are fixed and not read
        // from resources.
        exitButton.Text = "Exit";
        exitButton.Id = "ID_Exit";
        exitButton.Description = "Exit";
        BitmapImage exitImage = new BitmapImage();
        exitImage.BeginInit();
        exitImage.UriSource = new Uri("pack://application:,,,/AirLookResources;component/QAT/UJM_Exit_16.ico", UriKind.RelativeOrAbsolute);
        exitImage.EndInit();
        exitButton.Image = exitImage;
        exitButton.ShowImage = true;
        exitButton.ShowText = false;
        ComponentManager.QuickAccessToolBar.AddStandardItem(exitButton);
        // Both commands are turned off only after the two buttons are in place.
        ComponentManager.QuickAccessToolBar.IsShowMenuBarCommandVisible = false;
        ComponentManager.QuickAccessToolBar.IsBelowRibbonCommandVisible = false;
    }

    internal static unsafe void QuickAccessToolBarImp_AddItem(QuickAccessToolBarImp* self, RibbonItem item)
    {
        ComponentManager.QuickAccessToolBar.AddStandardItem(item);
    }

    internal static unsafe void QuickAccessToolBarImp_AddSeparatorBeforeItem(QuickAccessToolBarImp* self, RibbonItem item)
    {
        ComponentManager.QuickAccessToolBar.AddSeparatorBeforeItem(item);
    }

    internal static unsafe RibbonItem QuickAccessToolBarImp_FindItem(QuickAccessToolBarImp* self, string id)
    {
        // Searches only the top-level toolbar items, unlike ApplicationMenuImp_FindItem, which
        // also descends into sub-items; returns the first match or null.
        foreach (RibbonItem item in ComponentManager.QuickAccessToolBar.Items)
        {
            if (item.Id == id)
            {
                return item;
            }
        }
        return null;
    }

    internal static unsafe void QuickAccessToolBarImp_LoadState(QuickAccessToolBarImp* self)
    {
        char* folder = AirlookManager_GetDataFolder(AirlookManager_GetInstance());
        string fileName = GCRootString_Get((GCRootString*)self);
        // With a data folder F the path is F\QuickAccessToolBar.xml, the same path that SaveState
        // writes.
        string path = new string(folder) + "\\" + fileName;
        // With no file, the toolbar keeps whatever state it already has.
        if (File.Exists(path))
        {
            StreamReader reader = new StreamReader(path);
            string state = null;
            string line = reader.ReadLine();
            while (line != null)
            {
                // Lines are joined without their line breaks, so "<a>" and "</a>" become
                // "<a></a>". An empty file leaves state null, and that null is passed on to
                // LoadState.
                state += line;
                line = reader.ReadLine();
            }
            reader.Close();
            ComponentManager.LoadState(state);
        }
    }

    internal static unsafe void QuickAccessToolBarImp_SaveState(QuickAccessToolBarImp* self)
    {
        char* folder = AirlookManager_GetDataFolder(AirlookManager_GetInstance());
        string fileName = GCRootString_Get((GCRootString*)self);
        string path = new string(folder) + "\\" + fileName;
        // The state is fetched before the file is opened, so a throw from SaveState leaves the old
        // file untouched.
        string state = ComponentManager.SaveState();
        // StreamWriter creates the file or overwrites it, and the finally closes it even if Write
        // throws.
        StreamWriter writer = new StreamWriter(path);
        try
        {
            writer.Write(state);
        }
        finally
        {
            writer.Close();
        }
    }

    internal static unsafe void QuickAccessToolBarImp_SetEnabled(QuickAccessToolBarImp* self, [MarshalAs(UnmanagedType.U1)] bool bEnabled)
    {
        ComponentManager.QuickAccessToolBar.IsEnabled = bEnabled;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool QuickAccessToolBarImp_IsEnabled(QuickAccessToolBarImp* self)
    {
        return ComponentManager.QuickAccessToolBar.IsEnabled;
    }

    [SecuritySafeCritical]
    internal static unsafe string GCRootString_Get(GCRootString* root)
    {
        // The slot holds the GCHandle's IntPtr value in 8 bytes; converting that value back gives
        // the same handle and its target.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        return (string)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe GCRootString* GCRootString_Set(GCRootString* root, string value)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        // Setting Target keeps the same handle, so the value in the slot does not change.
        handle.Target = value;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void GCRootString_Free(GCRootString* root)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        // After Free the slot is zeroed, so the native block no longer holds the released handle's
        // value.
        handle.Free();
        *(long*)root = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe GCRootString* GCRootString_Alloc(GCRootString* root)
    {
        // Creates a normal (strong) handle with a null target, which Set fills in later; while the
        // handle lives, its target cannot be collected.
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(void**)root = handle.ToPointer();
        return root;
    }
}
