/*
 * Hosts a WPF ribbon control inside a native window. RibbonBarHost_Ctor builds a RibbonBarImp that
 * holds two GC handles: one to a CFDRibbonControl made at construction, and one to the HwndSource
 * that Attach creates as a child of a native window and Detach disposes. LoadRibbon moves tabs
 * from a XAML file into the control, and the tab methods find tabs by name or by index. Resize
 * fits the child window to its parent's width and to the ribbon's measured height, scaled by the
 * screen DPI that each Attach reads. Host methods forward to the Imp, returning false, null or -1
 * when it is null; HasTab and GetHwnd need a non-null Imp.
 */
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
    /// <summary>
    /// The screen's dots per inch, read by RibbonBar_InitializeDpi when a ribbon is attached.
    /// </summary>
    internal static int s_dpiX;
    /// <summary>
    /// Vertical DPI; RibbonBarImp_Resize scales the ribbon's height by it.
    /// </summary>
    internal static int s_dpiY;

    internal static unsafe RibbonBarHost* RibbonBarHost_Ctor(RibbonBarHost* self)
    {
        *(RibbonBarImp**)self = null;
        // Sixteen bytes hold the Imp's GCRootHwndSource and GCRootRibbonControl handles.
        RibbonBarImp* memory = (RibbonBarImp*)@new((ulong)sizeof(RibbonBarImp));
        // If the Imp constructor throws, for example while creating the ribbon control, the
        // finally frees the memory and the host keeps the null slot written above.
        bool impConstructed = false;
        RibbonBarImp* imp;
        try
        {
            if (memory != null)
            {
                imp = RibbonBarImp_Ctor(memory);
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
        *(RibbonBarImp**)self = imp;
        return self;
    }

    /// <summary>
    /// The window source stays empty until Attach; the ribbon control lives as long as the Imp.
    /// </summary>
    internal static unsafe RibbonBarImp* RibbonBarImp_Ctor(RibbonBarImp* self)
    {
        // The window-source handle is allocated first, at offset 0, and the ribbon-control handle
        // right after it, which is where every accessor looks.
        GCRootHwndSource_Alloc((GCRootHwndSource*)self);
        GCRootRibbonControl_Alloc((GCRootRibbonControl*)((byte*)self + sizeof(GCRootHwndSource)));
        // The control exists from construction, so tabs can be loaded and set before any window is
        // attached.
        GCRootRibbonControl_Set((GCRootRibbonControl*)((byte*)self + sizeof(GCRootHwndSource)), new CFDRibbonControl());
        return self;
    }

    internal static unsafe void RibbonBarImp_Dtor(RibbonBarImp* self)
    {
        // Handles are freed in reverse order of allocation; the control can be collected once
        // nothing else refers to it.
        GCRootRibbonControl_Free((GCRootRibbonControl*)((byte*)self + sizeof(GCRootHwndSource)));
        GCRootHwndSource_Free((GCRootHwndSource*)self);
    }

    internal static unsafe Autodesk.Windows.RibbonControl RibbonBarImp_GetRibbonControl(RibbonBarImp* self)
    {
        return GCRootRibbonControl_Get((GCRootRibbonControl*)((byte*)self + sizeof(GCRootHwndSource)));
    }

    /// <summary>
    /// Moves the tabs of the ribbon that the XAML file describes into the hosted ribbon; false
    /// when the file is missing.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RibbonBarImp_LoadRibbon(RibbonBarImp* self, char* pszFile)
    {
        string file = new string(pszFile);
        // A missing file returns false before any reader is made; a malformed file, or a root that
        // is not a RibbonControl, throws instead.
        if (!System.IO.File.Exists(file))
        {
            return false;
        }
        System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(file);
        Autodesk.Windows.RibbonControl loaded;
        try
        {
            // DTD processing is prohibited so the XAML ribbon file cannot pull in external entities.
            reader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
            // The cast throws InvalidCastException if the XAML root is of some other type.
            loaded = (Autodesk.Windows.RibbonControl)System.Windows.Markup.XamlReader.Load(reader);
        }
        finally
        {
            reader.Close();
        }
        Autodesk.Windows.RibbonControl ribbon = RibbonBarImp_GetRibbonControl(self);
        // Iterating a copy lets each tab be removed from loaded.Tabs inside the loop. Each tab
        // leaves the loaded ribbon before it joins the hosted one. Tabs keep their file order and
        // go after any tabs already present.
        foreach (Autodesk.Windows.RibbonTab tab in new System.Collections.Generic.List<Autodesk.Windows.RibbonTab>(loaded.Tabs))
        {
            loaded.Tabs.Remove(tab);
            ribbon.Tabs.Add(tab);
        }
        return true;
    }

    internal static unsafe void RibbonBarImp_Refresh(RibbonBarImp* self)
    {
        RibbonBarImp_GetRibbonControl(self).UpdateLayout();
    }

    /// <summary>
    /// Shows the ribbon control in a child window of hWnd.
    /// </summary>
    internal static unsafe void RibbonBarImp_Attach(RibbonBarImp* self, HWND__* hWnd)
    {
        // DPI is read again on every Attach, before Resize uses it.
        RibbonBar_InitializeDpi();
        HwndSourceParameters parameters = new HwndSourceParameters("RibbonBar");
        // The parent handle makes the new window a child of hWnd.
        parameters.ParentWindow = new IntPtr(hWnd);
        // WS_CHILD | WS_VISIBLE
        parameters.WindowStyle = 0x50000000;
        HwndSource source = new HwndSource(parameters);
        // The ribbon control becomes the window's content.
        source.RootVisual = (System.Windows.Media.Visual)(object)RibbonBarImp_GetRibbonControl(self);
        // Stored before Resize, which returns early while the source slot is empty.
        GCRootHwndSource_Set((GCRootHwndSource*)self, source);
        // Sizes the new window at once.
        RibbonBarImp_Resize(self);
    }

    internal static unsafe void RibbonBarImp_Detach(RibbonBarImp* self)
    {
        // A second Detach finds a null source and does nothing.
        HwndSource source = GCRootHwndSource_Get((GCRootHwndSource*)self);
        if (source != null)
        {
            // The ribbon is taken off the source before the source is disposed, which leaves the
            // control, still held by the Imp, free for a later Attach.
            source.RootVisual = null;
            source.Dispose();
            // Clearing the slot makes Resize and any repeat Detach skip their work.
            GCRootHwndSource_Set((GCRootHwndSource*)self, null);
        }
    }

    /// <summary>
    /// Fits the ribbon window to its parent's width and to the ribbon's height, from
    /// device-independent units to pixels.
    /// </summary>
    internal static unsafe void RibbonBarImp_Resize(RibbonBarImp* self)
    {
        // Before Attach or after Detach there is no window to size.
        if (GCRootHwndSource_Get((GCRootHwndSource*)self) == null)
        {
            return;
        }
        UIElement ribbon = (UIElement)(object)RibbonBarImp_GetRibbonControl(self);
        // Measuring with unlimited room gives the height the ribbon wants, not a height limited by
        // the window.
        ribbon.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        tagRECT rect;
        // The width comes from the parent's client rectangle.
        GetClientRect(GetParent(RibbonBarImp_GetHwnd(self)), &rect);
        // DesiredSize is in 1/96-inch units: 120 units at 144 DPI give 120 * 144 / 96 = 180
        // pixels, and the cast drops any fraction.
        int height = (int)(ribbon.DesiredSize.Height * s_dpiY / 96.0);
        // Places the window at the parent's top-left corner; the last argument, 1, asks for a
        // repaint.
        MoveWindow(RibbonBarImp_GetHwnd(self), 0, 0, rect.right - rect.left, height, 1);
    }

    internal static unsafe void RibbonBarImp_SetActiveTab(RibbonBarImp* self, char* tabName)
    {
        Autodesk.Windows.RibbonControl ribbon = RibbonBarImp_GetRibbonControl(self);
        // An unknown name leaves the active tab unchanged.
        Autodesk.Windows.RibbonTab tab = ribbon.FindTab(new string(tabName));
        if (tab != null)
        {
            ribbon.ActiveTab = tab;
        }
    }

    /// <summary>
    /// Returns the active tab's id in a buffer the host deletes, or null with no active tab.
    /// </summary>
    internal static unsafe char* RibbonBarImp_GetActiveTab(RibbonBarImp* self)
    {
        Autodesk.Windows.RibbonTab tab = RibbonBarImp_GetRibbonControl(self).ActiveTab;
        if (tab == null)
        {
            return null;
        }
        StringToWchar text;
        // StringToWchar copies the id into a fresh buffer; the local struct only carries the
        // pointer out.
        return StringToWchar_GetBuffer(StringToWchar_Ctor(&text, tab.Id));
    }

    internal static unsafe void RibbonBarImp_SetTabTitle(RibbonBarImp* self, char* tabName, char* title)
    {
        Autodesk.Windows.RibbonTab tab = RibbonBarImp_GetRibbonControl(self).FindTab(new string(tabName));
        if (tab != null)
        {
            tab.Title = new string(title);
        }
    }

    internal static unsafe void RibbonBarImp_RemoveTab(RibbonBarImp* self, char* tabName)
    {
        Autodesk.Windows.RibbonControl ribbon = RibbonBarImp_GetRibbonControl(self);
        Autodesk.Windows.RibbonTab tab = ribbon.FindTab(new string(tabName));
        if (tab != null)
        {
            ribbon.Tabs.Remove(tab);
        }
    }

    internal static unsafe void RibbonBarImp_SetActiveTabIndex(RibbonBarImp* self, int index)
    {
        Autodesk.Windows.RibbonControl ribbon = RibbonBarImp_GetRibbonControl(self);
        // Out-of-range indexes are ignored: with three tabs, 3 or -1 changes nothing.
        if (index >= 0 && index < ribbon.Tabs.Count)
        {
            ribbon.ActiveTab = ribbon.Tabs[index];
        }
    }

    /// <summary>
    /// -1 when no tab is active.
    /// </summary>
    internal static unsafe int RibbonBarImp_GetActiveTabIndex(RibbonBarImp* self)
    {
        Autodesk.Windows.RibbonControl ribbon = RibbonBarImp_GetRibbonControl(self);
        return ribbon.Tabs.IndexOf(ribbon.ActiveTab);
    }

    internal static unsafe void RibbonBarImp_Minimize(RibbonBarImp* self)
    {
        RibbonBarImp_GetRibbonControl(self).IsMinimized = true;
    }

    internal static unsafe void RibbonBarImp_Restore(RibbonBarImp* self)
    {
        RibbonBarImp_GetRibbonControl(self).IsMinimized = false;
    }

    internal static unsafe void RibbonBarImp_Clear(RibbonBarImp* self)
    {
        // Removes every tab, including those moved in from files.
        RibbonBarImp_GetRibbonControl(self).Tabs.Clear();
    }

    internal static unsafe void RibbonBarImp_SetEnabled(RibbonBarImp* self, [MarshalAs(UnmanagedType.U1)] bool bEnabled)
    {
        RibbonBarImp_GetRibbonControl(self).IsEnabled = bEnabled;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RibbonBarImp_IsEnabled(RibbonBarImp* self)
    {
        return RibbonBarImp_GetRibbonControl(self).IsEnabled;
    }
    internal static unsafe void RibbonBarHost_Dtor(RibbonBarHost* self)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            // The Imp destructor frees both GC handles; it does not dispose the window source,
            // which only Detach does.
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
        // The Imp is read without a null check, and the call needs an attached window.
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

    /// <summary>
    /// cx and cy are not used; the size comes from the parent's client area and from the ribbon's
    /// measured height.
    /// </summary>
    internal static unsafe void RibbonBarHost_Resize(RibbonBarHost* self, int cx, int cy)
    {
        RibbonBarImp* imp = *(RibbonBarImp**)self;
        if (imp != null)
        {
            RibbonBarImp_Resize(imp);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RibbonBarHost_HasTab(RibbonBarHost* self, char* tabName)
    {
        // Needs a non-null Imp, unlike the other host methods.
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
            // The returned buffer belongs to the caller.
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
        // Without an Imp the result is -1, the same value as for no active tab.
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
        // Valid only between Attach and Detach, while the source slot holds a window source.
        return (HWND__*)GCRootHwndSource_Get((GCRootHwndSource*)self).Handle.ToPointer();
    }

    internal static unsafe void RibbonBar_InitializeDpi()
    {
        // The desktop's device context gives the screen DPI.
        HDC__* deviceContext = GetDC(GetDesktopWindow());
        if (deviceContext != null)
        {
            // Index 88 is LOGPIXELSX and 90 is LOGPIXELSY; a zero answer falls back to 96, the
            // unscaled value.
            s_dpiX = GetDeviceCaps(deviceContext, 88);
            s_dpiX = s_dpiX != 0 ? s_dpiX : 96;
            s_dpiY = GetDeviceCaps(deviceContext, 90);
            s_dpiY = s_dpiY != 0 ? s_dpiY : 96;
            // The DC is released to the same window it came from. If GetDC fails, both values keep
            // what they held before, which is 0 until the first successful read.
            ReleaseDC(GetDesktopWindow(), deviceContext);
        }
    }
}
