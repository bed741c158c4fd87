/*
 * Declares value types that mirror native C++ classes and Windows structures. Most are empty
 * structs whose StructLayout Size fixes how many bytes sizeof reports and how much memory a native
 * instance takes, so managed code can allocate them, take pointers to them and read fields by
 * casting those pointers. Hosts are pointer-sized because they keep their Imp pointer first. GC
 * roots are 8-byte slots that Module1's GCRoot helpers fill with a GCHandle. Program.cs relies on
 * both layouts when it reads a host's first field as a pointer.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Native layout types, sized as the module reads them. Each host holds its Imp pointer first, each
// GC root a GCHandle stored as a long.

[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct HWND__ { }
/// <summary>
/// The handle tags are 4 bytes, as Windows headers declare HWND__, HDC__ and HKEY__ with a single
/// int. Only pointers to them are passed around, and a pointer is 8 bytes in a 64-bit process
/// whatever this size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct HDC__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct HKEY__ { }
/// <summary>
/// 24 bytes is the 64-bit layout: a 4-byte length, 4 bytes of padding, an 8-byte descriptor
/// pointer, then a 4-byte inherit flag padded to 8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)] [NativeCppClass] internal struct _SECURITY_ATTRIBUTES { }
/// <summary>
/// Two 8-byte pointers, the exception record and the context record, make the 16 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct _EXCEPTION_POINTERS { }

/// <summary>
/// Unlike the opaque types, RECT's four ints are declared, so the struct is 16 bytes with fields in
/// the Win32 order. For left 10 and right 110, the width is right - left = 100.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
[NativeCppClass]
internal struct tagRECT
{
    internal int left;
    internal int top;
    internal int right;
    internal int bottom;
}

// The name buffer first (AirlookManager_SetName), then the data folder, then the buffer that
// AirlookManager_GetString fills.
[StructLayout(LayoutKind.Sequential, Size = 8192)] [NativeCppClass] internal struct AirlookManager { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct StatusBarHost { }
/// <summary>
/// An Imp of Size 1 is a native class with no data members, since C++ gives an empty class one
/// byte.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct StatusBarImp { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct InfoCenterHost { }
[StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct InfoCenterImp { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonItemImp { }
/// <summary>
/// Program allocates sizeof(RibbonItemHost), that is 8 bytes, with Module1.@new and then runs
/// RibbonItemHost_Ctor on that memory. This size must therefore cover everything the constructor
/// writes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonItemHost { }
/// <summary>
/// Each control host below is 8 bytes: the one Imp pointer it keeps first.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonComboHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonLabelHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonCommandItemHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonCheckBoxHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonMenuItemHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonButtonHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonToggleButtonHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonListButtonHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonRadioButtonGroupHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonSplitButtonHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonMenuButtonHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonCheckListButtonHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonSliderHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonSpinnerHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonDoubleSpinnerHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonTextBoxHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonRowPanelHost { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonFoldPanelHost { }

// The project's own ribbon control, which the ribbon bar hosts.
internal class CFDRibbonControl : Autodesk.Windows.RibbonControl
{
}

namespace NativeTypes
{
    /// <summary>
    /// The 8 bytes hold one GCHandle as a long, written by an Alloc helper and set to 0 by the
    /// matching Free.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct GCRootString { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct GCRootRibbonControl { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct GCRootHwndSource { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct GCRootRibbonTab { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct GCRootRibbonItem { }
    /// <summary>
    /// Program reads a ToolTipHost's first 8 bytes as a GCRootToolTip pointer and passes it to
    /// GCRootToolTip_Get to reach the ToolTip object.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct GCRootToolTip { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct GCRootConnection { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct GCRootEntityList { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct GCRootVaultHandle { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct GCRootVaultAux { }

    // The first field is the char* buffer.
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct StringToWchar { }
    [StructLayout(LayoutKind.Sequential, Size = 2048)] [NativeCppClass] internal struct NameBuffer { }
    [StructLayout(LayoutKind.Sequential, Size = 4096)] [NativeCppClass] internal struct PathBuffer { }

    /// <summary>
    /// The host is one pointer wide and its Imp, at one byte, has no data of its own.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct ApplicationMenuHost { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct ApplicationMenuImp { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct QuickAccessToolBarHost { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct QuickAccessToolBarImp { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct ToolTipHost { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct ToolTipImp { }
    /// <summary>
    /// Program reads these 8 bytes as the RibbonBarImp pointer and hands it to
    /// RibbonBarImp_GetRibbonControl. The ribbon control then comes from the second 8-byte root in
    /// the Imp.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonBarHost { }
    // GCRootHwndSource first, the ribbon control's GCRootRibbonControl after it.
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct RibbonBarImp { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct VaultHost { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct VaultImp { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonListHost { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct RibbonTabHost { }
}
