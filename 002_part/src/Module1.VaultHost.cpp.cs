using System;
using System.IO;
using System.Runtime.InteropServices;

using NativeTypes;

internal partial class Module1
{
    internal static unsafe void VaultHost_Dtor(VaultHost* self)
    {
        VaultImp* imp = *(VaultImp**)self;
        if (imp != null)
        {
            VaultImp_Dtor(imp);
            delete(imp);
        }
        *(VaultImp**)self = null;
    }

    internal static unsafe void* VaultImp_DeletingDtor(VaultImp* self, uint flags)
    {
        VaultImp_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void VaultHost_Release()
    {
        VaultHost* host = s_vaultHost;
        if (s_vaultHost != null)
        {
            VaultHost_Dtor(s_vaultHost);
            delete(host);
        }
        s_vaultHost = null;
    }

    internal static unsafe void* VaultHost_DeletingDtor(VaultHost* self, uint flags)
    {
        VaultHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe VaultHost* VaultHost_GetInstance()
    {
        return s_vaultHost;
    }

    internal static unsafe void VaultHost_LogIn(VaultHost* self)
    {
        VaultImp_LogIn(*(VaultImp**)self);
    }

    internal static unsafe void VaultHost_LogOut(VaultHost* self)
    {
        VaultImp_LogOut(*(VaultImp**)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VaultHost_IsConnected(VaultHost* self)
    {
        return VaultImp_IsConnected(*(VaultImp**)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VaultHost_IsLoggedIn(VaultHost* self)
    {
        return VaultImp_IsLoggedIn(*(VaultImp**)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VaultHost_CheckInFile(VaultHost* self, char* fileName, long folderId, long fileId, char* comment)
    {
        return VaultImp_CheckInFile(*(VaultImp**)self, fileName, folderId, fileId, comment);
    }

    internal static unsafe char* VaultHost_GetFile(VaultHost* self, char* fileName, char** localPath, char* folder)
    {
        return VaultImp_GetFile(*(VaultImp**)self, fileName, localPath, folder);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VaultHost_SelectEntity(VaultHost* self, int type, long* id, char** name)
    {
        return VaultImp_SelectEntity(*(VaultImp**)self, type, id, name);
    }

    internal static unsafe char* VaultHost_GetServer(VaultHost* self)
    {
        return VaultImp_GetServer(*(VaultImp**)self);
    }

    internal static unsafe HWND__* VaultImp_GetHwnd(VaultImp* self)
    {
        IntPtr handle = Autodesk.Windows.ComponentManager.InfoCenterToolBarHost.Handle;
        return (HWND__*)handle.ToPointer();
    }

    internal static unsafe void VaultImp_AutoLogIn(VaultImp* self)
    {
        Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.LoginSettings settings = new Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.LoginSettings();
        // Auto-login mode 3 is passed as a raw enum value.
        settings.AutoLoginMode = (Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.LoginSettings.AutoLoginModeValues)3;
        // A failed or cancelled login stores null; preferences are saved only when a connection
        // was made.
        GCRootConnection_Set((GCRootConnection*)self, Autodesk.DataManagement.Client.Framework.Vault.Forms.Library.Login(settings));
        if (GCRootConnection_GetTarget((GCRootConnection*)self) != null)
        {
            Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Save();
        }
    }

    internal static unsafe void VaultImp_LogIn(VaultImp* self)
    {
        Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.LoginSettings settings = new Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.LoginSettings();
        GCRootConnection_Set((GCRootConnection*)self, Autodesk.DataManagement.Client.Framework.Vault.Forms.Library.Login(settings));
        if (GCRootConnection_GetTarget((GCRootConnection*)self) != null)
        {
            Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Save();
        }
    }

    internal static unsafe void VaultImp_LogOut(VaultImp* self)
    {
        // The stored connection stays in place after LogOut.
        Autodesk.DataManagement.Client.Framework.Vault.Library.ConnectionManager.LogOut(GCRootConnection_GetTarget((GCRootConnection*)self));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VaultImp_IsConnected(VaultImp* self)
    {
        // A null connection counts as not connected; IsLoggedIn applies the same test.
        if (GCRootConnection_GetTarget((GCRootConnection*)self) != null)
        {
            return GCRootConnection_Get((GCRootConnection*)self).IsConnected;
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VaultImp_IsAvailable(VaultImp* self)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VaultImp_IsLoggedIn(VaultImp* self)
    {
        if (GCRootConnection_GetTarget((GCRootConnection*)self) != null)
        {
            return GCRootConnection_Get((GCRootConnection*)self).IsConnected;
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VaultImp_IsEnabled(VaultImp* self)
    {
        return true;
    }

    internal static unsafe void VaultImp_DeleteSavedSettings(VaultImp* self)
    {
        char* folder = AirlookManager_GetDataFolder(AirlookManager_GetInstance());
        // The file name is appended with "//" rather than a single backslash.
        string path = new string(folder) + "//vault.dat";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    internal static unsafe void VaultImp_Reset(VaultImp* self)
    {
    }
}
