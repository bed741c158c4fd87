/*
 * Holds the host program's name, its data folder and a scratch string buffer in one native block,
 * one after another: the name at offset 0, the folder after the name buffer, and the
 * resource-string buffer after the folder. AirlookManager_Create allocates the block, stores it in
 * s_airlookManager and hands it out through AirlookManager_GetInstance; the other hosts use that
 * instance to read the data folder and resource strings. The application window handle is kept in
 * ComponentManager, not in the block, and IsWpfAvailable checks whether a WPF window can be
 * created.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;

using NativeTypes;

internal partial class Module1
{
    /// <summary>
    /// Null before AirlookManager_Create and again after AirlookManager_Release; every GetInstance
    /// caller reads it.
    /// </summary>
    internal static unsafe AirlookManager* s_airlookManager;

    internal static unsafe AirlookManager* AirlookManager_Create()
    {
        // Memory from @new is not zeroed, so the name and the folder hold no string until SetName
        // and SetDataFolder have been called.
        s_airlookManager = AirlookManager_Ctor((AirlookManager*)@new((ulong)sizeof(AirlookManager)));
        return s_airlookManager;
    }

    internal static unsafe void AirlookManager_Release()
    {
        if (s_airlookManager != null)
        {
            // The destructor does nothing, so releasing only has to free the block.
            delete(s_airlookManager);
        }
        s_airlookManager = null;
    }

    internal static unsafe void* AirlookManager_DeletingDtor(AirlookManager* self, uint flags)
    {
        // Bit 0 of flags asks for the memory to be freed as well; without it the caller keeps the
        // block.
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe AirlookManager* AirlookManager_GetInstance()
    {
        return s_airlookManager;
    }

    internal static unsafe void AirlookManager_SetName(AirlookManager* self, char* name)
    {
        // wcscpy_s takes its size in wide characters, terminator included, so the name can hold at
        // most 1023 characters; a longer source is rejected rather than truncated.
        wcscpy_s((char*)self, 1024ul, name);
    }

    internal static unsafe char* AirlookManager_GetName(AirlookManager* self)
    {
        return (char*)self;
    }

    /// <summary>
    /// The data folder follows the 1024-character name buffer; the host program sets it.
    /// </summary>
    internal static unsafe void AirlookManager_SetDataFolder(AirlookManager* self, char* folder)
    {
        CopyToPathBuffer((PathBuffer*)((byte*)self + sizeof(NameBuffer)), folder);
    }

    internal static unsafe char* AirlookManager_GetDataFolder(AirlookManager* self)
    {
        return (char*)((byte*)self + sizeof(NameBuffer));
    }

    /// <summary>
    /// Copies the module's string with the given id into the manager's string buffer, which the
    /// next call overwrites.
    /// </summary>
    internal static unsafe char* AirlookManager_GetString(AirlookManager* self, int id)
    {
        NameBuffer* buffer = (NameBuffer*)((byte*)self + sizeof(NameBuffer) + sizeof(PathBuffer));
        // The resource key is the id written in decimal, so id 1 looks up the entry named "1" in
        // AirLook.Strings; a new ResourceManager is built on every call.
        string text = new ResourceManager("AirLook.Strings", typeof(Module1).Assembly).GetString(id.ToString());
        fixed (char* source = text)
        {
            // fixed pins the managed string so wcscpy_s can read its characters; the copy is held
            // to the 1024-character name-buffer size.
            CopyToNameBuffer(buffer, source);
        }
        return (char*)buffer;
    }

    internal static unsafe AirlookManager* AirlookManager_Ctor(AirlookManager* self)
    {
        return self;
    }

    internal static unsafe void AirlookManager_Dtor(AirlookManager* self)
    {
    }

    internal static unsafe void AirlookManager_SetApplicationWindow(AirlookManager* self, HWND__* hWnd)
    {
        // The handle is stored in ComponentManager, which AirlookManager_GetApplicationWindow
        // reads back; self is not read.
        Autodesk.Windows.ComponentManager.ApplicationWindow = new IntPtr(hWnd);
    }

    internal static unsafe HWND__* AirlookManager_GetApplicationWindow(AirlookManager* self)
    {
        return (HWND__*)Autodesk.Windows.ComponentManager.ApplicationWindow.ToPointer();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AirlookManager_IsWpfAvailable(AirlookManager* self)
    {
        try
        {
            // Creating a window throws when WPF cannot run on the calling thread. The window is
            // never shown; any exception turns into false.
            new System.Windows.Window().ShowActivated = false;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
