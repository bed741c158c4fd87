/*
 * Wraps a vault connection for native code. VaultHost_Create makes a single host kept in
 * s_vaultHost, and its Imp holds a GC handle to the current connection, which LogIn or AutoLogIn
 * set from the result of the login dialog. Check-in, file fetch and entity selection first test
 * that a connection exists and reports itself connected, and only then call through it. Strings
 * returned to native code are fresh buffers from StringToWchar, which the caller deletes. Host
 * methods pass the Imp pointer on without a null check.
 */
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
            // Frees the connection handle and then the Imp memory; the slot is cleared afterwards.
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
        if (s_vaultHost != null)
        {
            VaultHost_Dtor(s_vaultHost);
            delete(s_vaultHost);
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

    internal static unsafe VaultHost* s_vaultHost;

    internal static unsafe VaultHost* VaultHost_Create()
    {
        s_vaultHost = VaultHost_Ctor((VaultHost*)@new((ulong)sizeof(VaultHost)));
        return s_vaultHost;
    }

    internal static unsafe VaultHost* VaultHost_GetInstance()
    {
        return s_vaultHost;
    }

    internal static unsafe VaultHost* VaultHost_Ctor(VaultHost* self)
    {
        *(VaultImp**)self = null;
        // Eight bytes hold the Imp's GCRootConnection handle.
        VaultImp* memory = (VaultImp*)@new((ulong)sizeof(VaultImp));
        // If the Imp constructor throws, its memory is freed in the finally and the slot keeps the
        // null set above.
        bool impConstructed = false;
        VaultImp* imp;
        try
        {
            if (memory != null)
            {
                imp = VaultImp_Ctor(memory);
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
        *(VaultImp**)self = imp;
        return self;
    }

    /// <summary>
    /// The connection is null until a login succeeds.
    /// </summary>
    internal static unsafe VaultImp* VaultImp_Ctor(VaultImp* self)
    {
        GCRootConnection_Alloc((GCRootConnection*)self, null);
        return self;
    }

    internal static unsafe void VaultImp_Dtor(VaultImp* self)
    {
        // Releases only the handle; the connection is not logged out here.
        GCRootConnection_Free((GCRootConnection*)self);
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
        // The info center toolbar's window is used as the vault's window; self is not read.
        return (HWND__*)Autodesk.Windows.ComponentManager.InfoCenterToolBarHost.Handle.ToPointer();
    }

    internal static unsafe void VaultImp_AutoLogIn(VaultImp* self)
    {
        Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.LoginSettings settings = new Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.LoginSettings();
        // Matches LogIn except for the auto-login mode, which is set to the value 3.
        settings.AutoLoginMode = (Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.LoginSettings.AutoLoginModeValues)3;
        // The login result replaces any earlier connection in the handle, including when Login
        // returns null.
        GCRootConnection_Set((GCRootConnection*)self, Autodesk.DataManagement.Client.Framework.Vault.Forms.Library.Login(settings));
        if (GCRootConnection_Get((GCRootConnection*)self) != null)
        {
            // Preferences are saved only after a successful login.
            Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Save();
        }
    }

    internal static unsafe void VaultImp_LogIn(VaultImp* self)
    {
        Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.LoginSettings settings = new Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.LoginSettings();
        GCRootConnection_Set((GCRootConnection*)self, Autodesk.DataManagement.Client.Framework.Vault.Forms.Library.Login(settings));
        if (GCRootConnection_Get((GCRootConnection*)self) != null)
        {
            Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Save();
        }
    }

    internal static unsafe void VaultImp_LogOut(VaultImp* self)
    {
        // The connection stays in the handle after logout, and IsConnected then reports that
        // connection's own state.
        Autodesk.DataManagement.Client.Framework.Vault.Library.ConnectionManager.LogOut(GCRootConnection_Get((GCRootConnection*)self));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VaultImp_IsConnected(VaultImp* self)
    {
        // A null connection counts as not connected.
        if (GCRootConnection_Get((GCRootConnection*)self) != null)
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
        // Gives the same answer as VaultImp_IsConnected.
        if (GCRootConnection_Get((GCRootConnection*)self) != null)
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
        // Looks for vault.dat in the data folder that AirlookManager holds; a missing file is not
        // an error.
        string path = new string(folder) + "//vault.dat";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Checks the local file in to the vault folder folderId, as a new file when fileId is 0 and
    /// as a new version of fileId otherwise.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VaultImp_CheckInFile(VaultImp* self, char* fileName, long folderId, long fileId, char* comment)
    {
        // Returns false without a live connection, before any string is converted.
        if (!VaultImp_IsConnected(self))
        {
            return false;
        }
        Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection = GCRootConnection_Get((GCRootConnection*)self);
        // A null result from CheckInFile counts as failure.
        return connection.CheckInFile(new string(fileName), folderId, fileId, new string(comment)) != null;
    }

    /// <summary>
    /// Copies the vault file into the local folder and returns its local path, also stored in
    /// *localPath when that is given; null when the vault has no such file. The host deletes the
    /// returned string.
    /// </summary>
    internal static unsafe char* VaultImp_GetFile(VaultImp* self, char* fileName, char** localPath, char* folder)
    {
        if (!VaultImp_IsConnected(self))
        {
            return null;
        }
        string path = GCRootConnection_Get((GCRootConnection*)self).GetFile(new string(fileName), new string(folder));
        if (path == null)
        {
            return null;
        }
        StringToWchar text;
        // *localPath and the return value are the same buffer, so it must be deleted only once.
        char* buffer = StringToWchar_GetBuffer(StringToWchar_Ctor(&text, path));
        if (localPath != null)
        {
            *localPath = buffer;
        }
        return buffer;
    }

    /// <summary>
    /// Lets the user pick a vault folder (type 0) or file (any other type); returns false when
    /// nothing was picked.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VaultImp_SelectEntity(VaultImp* self, int type, long* id, char** name)
    {
        if (!VaultImp_IsConnected(self))
        {
            return false;
        }
        Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity entity = Autodesk.DataManagement.Client.Framework.Vault.Forms.Library.SelectEntity(GCRootConnection_Get((GCRootConnection*)self), type == 0);
        if (entity == null)
        {
            return false;
        }
        *id = entity.Id;
        // id and name must point to writable slots, and both are written only after something was
        // picked; the name buffer belongs to the caller.
        StringToWchar text;
        *name = StringToWchar_GetBuffer(StringToWchar_Ctor(&text, entity.Name));
        return true;
    }

    internal static unsafe char* VaultImp_GetServer(VaultImp* self)
    {
        // Without a connection there is no server name, and null is returned.
        if (GCRootConnection_Get((GCRootConnection*)self) == null)
        {
            return null;
        }
        StringToWchar text;
        return StringToWchar_GetBuffer(StringToWchar_Ctor(&text, GCRootConnection_Get((GCRootConnection*)self).Server));
    }

    internal static unsafe void VaultImp_Reset(VaultImp* self)
    {
    }
}
