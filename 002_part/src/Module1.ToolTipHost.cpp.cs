/*
 * Shows and closes one tooltip for native code. ToolTipHost_Create makes a single host kept in
 * s_toolTipHost; its Imp holds a GC handle to a ToolTip created at construction and reused for
 * every Show. Show points the tooltip at a key inside a XAML file given by URI and displays it.
 * Close hides it, either at once or not, as bImmediately says. The GCRootToolTip helpers keep the
 * handle as an 8-byte value in the Imp's native memory.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Threading;
using System.Xml.XPath;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using CrtImplementationDetails;
using NativeTypes;

internal partial class Module1
{
    internal static unsafe ToolTipHost* ToolTipHost_Ctor(ToolTipHost* self)
    {
        *(ToolTipImp**)self = null;
        // A throw from the Imp constructor frees the memory in the finally, and the host's slot
        // keeps the null set above.
        ToolTipImp* memory = (ToolTipImp*)@new((ulong)sizeof(ToolTipImp));
        bool impConstructed = false;
        ToolTipImp* imp;
        try
        {
            if (memory != null)
            {
                imp = ToolTipImp_Ctor(memory);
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
        *(ToolTipImp**)self = imp;
        return self;
    }

    internal static unsafe void ToolTipHost_Dtor(ToolTipHost* self)
    {
        ToolTipImp* imp = *(ToolTipImp**)self;
        if (imp != null)
        {
            ToolTipImp_Dtor(imp);
            delete(imp);
        }
        *(ToolTipImp**)self = null;
    }

    internal static unsafe void* ToolTipImp_DeletingDtor(ToolTipImp* self, uint flags)
    {
        ToolTipImp_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void ToolTipHost_Release()
    {
        if (s_toolTipHost != null)
        {
            // The Imp, with its tooltip handle, is freed before the host block.
            ToolTipHost_Dtor(s_toolTipHost);
            delete(s_toolTipHost);
        }
        // Cleared so GetInstance returns null afterwards and a second Release does nothing.
        s_toolTipHost = null;
    }

    internal static unsafe void* ToolTipHost_DeletingDtor(ToolTipHost* self, uint flags)
    {
        ToolTipHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe ToolTipHost* s_toolTipHost;

    internal static unsafe ToolTipHost* ToolTipHost_Create()
    {
        s_toolTipHost = ToolTipHost_Ctor((ToolTipHost*)@new((ulong)sizeof(ToolTipHost)));
        return s_toolTipHost;
    }

    internal static unsafe ToolTipHost* ToolTipHost_GetInstance()
    {
        return s_toolTipHost;
    }

    internal static unsafe ToolTipImp* ToolTipImp_Ctor(ToolTipImp* self)
    {
        GCRootToolTip_Alloc((GCRootToolTip*)self);
        // One tooltip object serves every Show call.
        GCRootToolTip_Set((GCRootToolTip*)self, new Autodesk.Internal.Windows.ToolTip());
        return self;
    }

    internal static unsafe void ToolTipHost_Show(ToolTipHost* self, char* pszXamlFile, char* pszKey)
    {
        // Needs a non-null Imp, since the pointer is passed on without a check.
        ToolTipImp_Show(*(ToolTipImp**)self, pszXamlFile, pszKey);
    }

    internal static unsafe void ToolTipHost_Close(ToolTipHost* self, [MarshalAs(UnmanagedType.U1)] bool bImmediately)
    {
        ToolTipImp_Close(*(ToolTipImp**)self, bImmediately);
    }

    internal static unsafe void ToolTipImp_Dtor(ToolTipImp* self)
    {
        GCRootToolTip_Free((GCRootToolTip*)self);
    }

    internal static unsafe void ToolTipImp_Show(ToolTipImp* self, char* pszXamlFile, char* pszKey)
    {
        Autodesk.Internal.Windows.ToolTip toolTip = GCRootToolTip_Get((GCRootToolTip*)self);
        // The file string must be an absolute URI or path, because new Uri rejects a relative one;
        // the key selects the content inside that file.
        toolTip.ContentSource = new UriKey(new Uri(new string(pszXamlFile)), new string(pszKey));
        toolTip.IsHelpEnabled = true;
        // Each Show replaces the content of the same tooltip before showing it.
        toolTip.Show();
    }

    internal static unsafe void ToolTipImp_Close(ToolTipImp* self, [MarshalAs(UnmanagedType.U1)] bool bImmediately)
    {
        GCRootToolTip_Get((GCRootToolTip*)self).Close(bImmediately);
    }

    [SecuritySafeCritical]
    internal static unsafe Autodesk.Internal.Windows.ToolTip GCRootToolTip_Get(GCRootToolTip* root)
    {
        // The slot's 8 bytes are the handle's IntPtr value.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        return (Autodesk.Internal.Windows.ToolTip)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe GCRootToolTip* GCRootToolTip_Set(GCRootToolTip* root, Autodesk.Internal.Windows.ToolTip value)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Target = value;
        return root;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void GCRootToolTip_Free(GCRootToolTip* root)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        // The slot is zeroed after Free, so it no longer holds the released handle's value.
        handle.Free();
        *(long*)root = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe GCRootToolTip* GCRootToolTip_Alloc(GCRootToolTip* root)
    {
        // Starts as a strong handle with no target; ToolTipImp_Ctor sets the tooltip right after.
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(void**)root = handle.ToPointer();
        return root;
    }
}
