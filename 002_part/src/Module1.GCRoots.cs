/*
 * Lets native code hold managed objects. Each GCRoot struct is an 8-byte slot in native memory
 * that stores a GCHandle as a long, and each root type has up to four helpers that work on that
 * slot. Alloc creates a strong handle, to null or to a given value, and writes it into the slot.
 * Get turns the stored long back into a GCHandle and returns its Target cast to the root's type,
 * and Set swaps the Target in place. Free releases the handle and zeroes the slot. A slot must be
 * allocated before Get or Set. The handle keeps its object alive until Free, so every Alloc needs
 * a matching Free.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;

using CrtImplementationDetails;
using NativeTypes;

internal partial class Module1
{
    #region "Pimpl Extensions"
    /// <summary>
    /// Reads the slot's 8 bytes as the handle's IntPtr. A handle that still holds null gives null,
    /// and a target of another type throws InvalidCastException on the cast.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe CFDRibbonControl GCRootRibbonControl_Get(GCRootRibbonControl* root)
    {
        // A slot zeroed by Free holds IntPtr.Zero, which the conversion to GCHandle rejects with
        // InvalidOperationException, so reading a freed slot fails here.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        return (CFDRibbonControl)handle.Target;
    }

    /// <summary>
    /// Changes what the existing handle refers to without allocating a new one. The slot's stored
    /// value stays the same, and the previous target is no longer held by this handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe GCRootRibbonControl* GCRootRibbonControl_Set(GCRootRibbonControl* root, CFDRibbonControl value)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Target = value;
        // Returns the same slot, so the call can be nested in another expression.
        return root;
    }

    /// <summary>
    /// Frees the handle first and then writes 0. A later Get, Set or Free on this slot then fails
    /// at the conversion rather than reaching a released handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void GCRootRibbonControl_Free(GCRootRibbonControl* root)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Free();
        *(long*)root = 0L;
    }

    /// <summary>
    /// GCHandle.Alloc(object) makes a Normal handle, which keeps its target reachable. Allocating
    /// with null gives a slot that Set fills later.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe GCRootRibbonControl* GCRootRibbonControl_Alloc(GCRootRibbonControl* root)
    {
        // Whatever the slot held is overwritten, not freed, so call Alloc only on a slot with no
        // live handle in it.
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(void**)root = handle.ToPointer();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe System.Windows.Interop.HwndSource GCRootHwndSource_Get(GCRootHwndSource* root)
    {
        // The handle, not the slot, keeps the HwndSource alive. A copy of the slot's long refers
        // to the same handle, and freeing through either copy ends both.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        return (System.Windows.Interop.HwndSource)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe GCRootHwndSource* GCRootHwndSource_Set(GCRootHwndSource* root, System.Windows.Interop.HwndSource value)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Target = value;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void GCRootHwndSource_Free(GCRootHwndSource* root)
    {
        // After this the HwndSource is held only by whatever other references exist to it.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Free();
        *(long*)root = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe GCRootHwndSource* GCRootHwndSource_Alloc(GCRootHwndSource* root)
    {
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(void**)root = handle.ToPointer();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe Autodesk.Windows.RibbonTab GCRootRibbonTab_Get(GCRootRibbonTab* root)
    {
        // Same conversion as the other Get helpers; the cast throws if the handle holds an object
        // that is not a RibbonTab.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        return (Autodesk.Windows.RibbonTab)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe GCRootRibbonTab* GCRootRibbonTab_Set(GCRootRibbonTab* root, Autodesk.Windows.RibbonTab value)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Target = value;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void GCRootRibbonTab_Free(GCRootRibbonTab* root)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Free();
        *(long*)root = 0L;
    }

    /// <summary>
    /// The Alloc overloads that take a value fill the handle with that value at once, instead of
    /// starting from null.
    /// </summary>
    internal static unsafe GCRootRibbonTab* GCRootRibbonTab_Alloc(GCRootRibbonTab* root, Autodesk.Windows.RibbonTab value)
    {
        // One step both creates the handle and roots the tab, so no Set call is needed afterwards.
        // A null value gives the same empty slot as the null-allocating overloads.
        IntPtr handle = (IntPtr)GCHandle.Alloc(value);
        *(void**)root = handle.ToPointer();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe Autodesk.Windows.RibbonItem GCRootRibbonItem_Get(GCRootRibbonItem* root)
    {
        // Returns the RibbonItem the slot refers to, or null while the handle holds nothing.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        return (Autodesk.Windows.RibbonItem)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void GCRootRibbonItem_Free(GCRootRibbonItem* root)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Free();
        *(long*)root = 0L;
    }

    internal static unsafe GCRootRibbonItem* GCRootRibbonItem_Alloc(GCRootRibbonItem* root, Autodesk.Windows.RibbonItem value)
    {
        // The item stays reachable from this slot until GCRootRibbonItem_Free runs on it.
        IntPtr handle = (IntPtr)GCHandle.Alloc(value);
        *(void**)root = handle.ToPointer();
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe GCRootRibbonItem* GCRootRibbonItem_Set(GCRootRibbonItem* root, Autodesk.Windows.RibbonItem value)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Target = value;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void GCRootVaultHandle_Free(GCRootVaultHandle* root)
    {
        // Releases a slot that GCRootVaultHandle_Alloc filled. The handle is freed before the slot
        // is zeroed, because the zeroed value could no longer be turned back into the handle.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Free();
        *(long*)root = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe GCRootVaultHandle* GCRootVaultHandle_Alloc(GCRootVaultHandle* root)
    {
        // The handle starts out holding null.
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(void**)root = handle.ToPointer();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe System.Collections.Generic.List<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity> GCRootEntityList_Get(GCRootEntityList* root)
    {
        // Returns the list object itself, not a copy, so items added or removed through it are
        // seen by every later Get on this slot.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        return (System.Collections.Generic.List<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity>)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe GCRootEntityList* GCRootEntityList_Set(GCRootEntityList* root, System.Collections.Generic.List<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity> value)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        // Replacing the list leaves the slot's long unchanged; only the handle's target moves to
        // the new list.
        handle.Target = value;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void GCRootEntityList_Free(GCRootEntityList* root)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Free();
        *(long*)root = 0L;
    }

    internal static unsafe GCRootEntityList* GCRootEntityList_Alloc(GCRootEntityList* root, System.Collections.Generic.List<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity> value)
    {
        IntPtr handle = (IntPtr)GCHandle.Alloc(value);
        *(void**)root = handle.ToPointer();
        return root;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void GCRootVaultAux_Free(GCRootVaultAux* root)
    {
        // Same release rule as the other roots: free once, after which the slot reads 0.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Free();
        *(long*)root = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe GCRootVaultAux* GCRootVaultAux_Alloc(GCRootVaultAux* root)
    {
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(void**)root = handle.ToPointer();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection GCRootConnection_Get(GCRootConnection* root)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        // Returns the Connection the handle holds, or null if none has been set.
        return (Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe GCRootConnection* GCRootConnection_Set(GCRootConnection* root, Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection value)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Target = value;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void GCRootConnection_Free(GCRootConnection* root)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Free();
        *(long*)root = 0L;
    }

    internal static unsafe GCRootConnection* GCRootConnection_Alloc(GCRootConnection* root, Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection value)
    {
        // Roots the given Connection at once, with the same overwrite rule as the other Alloc
        // helpers.
        IntPtr handle = (IntPtr)GCHandle.Alloc(value);
        *(void**)root = handle.ToPointer();
        return root;
    }
    #endregion
}
