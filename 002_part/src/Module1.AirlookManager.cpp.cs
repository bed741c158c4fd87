using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Nulls the singleton after deleting it, so calling this twice is harmless.
    /// </summary>
    internal static unsafe void AirlookManager_Release()
    {
        if (s_airlookManager != null)
        {
            delete(s_airlookManager);
        }
        s_airlookManager = null;
    }

    /// <summary>
    /// Unlike the other deleting destructors, this one does not call AirlookManager_Dtor, which is
    /// empty anyway.
    /// </summary>
    internal static unsafe void* AirlookManager_DeletingDtor(AirlookManager* self, uint flags)
    {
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
        // The manager's storage begins with a name buffer of 1024 wide characters, and GetName
        // returns that same address.
        wcscpy_s((char*)self, 1024ul, name);
    }

    internal static unsafe char* AirlookManager_GetName(AirlookManager* self)
    {
        return (char*)self;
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
        Autodesk.Windows.ComponentManager.ApplicationWindow = new IntPtr(hWnd);
    }

    internal static unsafe HWND__* AirlookManager_GetApplicationWindow(AirlookManager* self)
    {
        IntPtr window = Autodesk.Windows.ComponentManager.ApplicationWindow;
        return (HWND__*)window.ToPointer();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AirlookManager_IsWpfAvailable(AirlookManager* self)
    {
        // Probes whether WPF can be used by creating a throwaway Window; any exception counts as
        // "not available".
        try
        {
            new System.Windows.Window().ShowActivated = false;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
