using System;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.XPath;

using CrtImplementationDetails;
using NativeTypes;

internal partial class Module1
{
    internal static unsafe void RibbonBarHost_Dtor(RibbonBarHost* self)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_Dtor(imp);
            delete(imp);
        }
        *(RibbonBarImp**)self = null;
    }

    internal static unsafe void* RibbonBarImp_DeletingDtor(RibbonBarImp* self, uint flags)
    {
        RibbonBarImp_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RibbonBarHost_LoadRibbon(RibbonBarHost* self, char* pszFile)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            return RibbonBarImp_LoadRibbon(imp, pszFile);
        }
        return false;
    }

    internal static unsafe HWND__* RibbonBarHost_GetHwnd(RibbonBarHost* self)
    {
        return RibbonBarImp_GetHwnd(*(RibbonBarImp**)self);
    }

    internal static unsafe void RibbonBarHost_Refresh(RibbonBarHost* self)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_Refresh(imp);
        }
    }

    internal static unsafe void RibbonBarHost_Attach(RibbonBarHost* self, HWND__* hWnd)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_Attach(imp, hWnd);
        }
    }

    internal static unsafe void RibbonBarHost_Detach(RibbonBarHost* self)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_Detach(imp);
        }
    }

    internal static unsafe void RibbonBarHost_Resize(RibbonBarHost* self, int cx, int cy)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            // The cx and cy arguments are not passed on; the Imp resizes itself.
            RibbonBarImp_Resize(imp);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RibbonBarHost_HasTab(RibbonBarHost* self, char* tabName)
    {
        // Does not check the Imp pointer for null before use, unlike the other accessors.
        Autodesk.Windows.RibbonControl ribbon = RibbonBarImp_GetRibbonControl(*(RibbonBarImp**)self);
        string name = new string(tabName);
        return ribbon.FindTab(name) != null;
    }

    internal static unsafe void RibbonBarHost_SetActiveTab(RibbonBarHost* self, char* tabName)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_SetActiveTab(imp, tabName);
        }
    }

    internal static unsafe char* RibbonBarHost_GetActiveTab(RibbonBarHost* self)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            return RibbonBarImp_GetActiveTab(imp);
        }
        return null;
    }

    internal static unsafe void RibbonBarHost_SetTabTitle(RibbonBarHost* self, char* tabName, char* title)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_SetTabTitle(imp, tabName, title);
        }
    }

    internal static unsafe void RibbonBarHost_RemoveTab(RibbonBarHost* self, char* tabName)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_RemoveTab(imp, tabName);
        }
    }

    internal static unsafe void RibbonBarHost_SetActiveTabIndex(RibbonBarHost* self, int index)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_SetActiveTabIndex(imp, index);
        }
    }

    internal static unsafe int RibbonBarHost_GetActiveTabIndex(RibbonBarHost* self)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            return RibbonBarImp_GetActiveTabIndex(imp);
        }
        // Returns -1 when no Imp exists.
        return -1;
    }

    internal static unsafe void RibbonBarHost_Minimize(RibbonBarHost* self)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_Minimize(imp);
        }
    }

    internal static unsafe void RibbonBarHost_Restore(RibbonBarHost* self)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_Restore(imp);
        }
    }

    internal static unsafe void RibbonBarHost_Clear(RibbonBarHost* self)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_Clear(imp);
        }
    }

    internal static unsafe void RibbonBarHost_SetEnabled(RibbonBarHost* self, [MarshalAs(UnmanagedType.U1)] bool bEnabled)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_SetEnabled(imp, bEnabled);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RibbonBarHost_IsEnabled(RibbonBarHost* self)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            return RibbonBarImp_IsEnabled(imp);
        }
        return false;
    }

    internal static unsafe HWND__* RibbonBarImp_GetHwnd(RibbonBarImp* self)
    {
        IntPtr handle = GCRootHwndSource_Get((GCRootHwndSource*)self).Handle;
        return (HWND__*)handle.ToPointer();
    }

    internal static unsafe void RibbonBar_InitializeDpi()
    {
        HDC__* deviceContext = GetDC(GetDesktopWindow());
        if (deviceContext != null)
        {
            // 88 and 90 are LOGPIXELSX and LOGPIXELSY; a zero reading falls back to the standard
            // 96 DPI.
            s_dpiX = GetDeviceCaps(deviceContext, 88);
            s_dpiX = s_dpiX != 0 ? s_dpiX : 96;
            s_dpiY = GetDeviceCaps(deviceContext, 90);
            s_dpiY = s_dpiY != 0 ? s_dpiY : 96;
            ReleaseDC(GetDesktopWindow(), deviceContext);
        }
    }
}
