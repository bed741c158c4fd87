/*
 * Connects native code to the info center toolbar that ComponentManager exposes.
 * InfoCenterHost_Create makes a single host kept in s_infoCenterHost, and its first field points
 * to an InfoCenterImp. The Imp constructor subscribes two handlers to the toolbar: one marks every
 * button click handled, and one supplies a fixed address when the toolbar asks for its exchange
 * button URL. The Imp destructor unsubscribes the click handler. ExecuteAndHideItems runs the
 * toolbar's second item and then hides the first two.
 */
using System;
using Autodesk.Internal.InfoCenter;
using Autodesk.Windows;

internal partial class Module1
{
    /// <summary>
    /// Null before Create and after Release.
    /// </summary>
    internal static unsafe InfoCenterHost* s_infoCenterHost;

    internal static unsafe InfoCenterHost* InfoCenterHost_Create()
    {
        s_infoCenterHost = InfoCenterHost_Ctor((InfoCenterHost*)@new((ulong)sizeof(InfoCenterHost)));
        return s_infoCenterHost;
    }

    internal static unsafe void InfoCenterHost_Release()
    {
        if (s_infoCenterHost != null)
        {
            // The Imp is destroyed first, which removes the click handler, and then the host
            // memory is freed.
            InfoCenterHost_Dtor(s_infoCenterHost);
            delete(s_infoCenterHost);
        }
        s_infoCenterHost = null;
    }

    internal static unsafe InfoCenterHost* InfoCenterHost_Ctor(InfoCenterHost* self)
    {
        *(InfoCenterImp**)self = null;
        // If subscribing throws inside the Imp constructor, the finally frees this memory and the
        // host's Imp slot stays null.
        InfoCenterImp* memory = (InfoCenterImp*)@new((ulong)sizeof(InfoCenterImp));
        bool impConstructed = false;
        InfoCenterImp* imp;
        try
        {
            if (memory != null)
            {
                imp = InfoCenterImp_Ctor(memory);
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
        *(InfoCenterImp**)self = imp;
        return self;
    }

    internal static unsafe InfoCenterImp* InfoCenterImp_Ctor(InfoCenterImp* self)
    {
        // Both handlers are static methods, so the subscriptions hold no reference to this Imp.
        InfoToolbar infoToolbar = ComponentManager.InfoCenterToolBar;
        infoToolbar.InfoToolbarButtonClicked += new EventHandler<InfoToolbarItemClickedEventArgs>(ButtonClickedEvent);
        infoToolbar.RequestExchangeButtonUrl += new EventHandler<RequestExchangeButtonUrlEventArgs>(OnRequestAuthorizedURL);
        return self;
    }

    /// <summary>
    /// The module takes the toolbar's button clicks as its own, so the toolbar runs no default
    /// action for them.
    /// </summary>
    internal static void ButtonClickedEvent(object sender, InfoToolbarItemClickedEventArgs args)
    {
        args.Handled = true;
    }

    internal static unsafe void* InfoCenterHost_DeletingDtor(InfoCenterHost* self, uint flags)
    {
        InfoCenterHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe InfoCenterHost* InfoCenterHost_GetInstance()
    {
        return s_infoCenterHost;
    }

    internal static unsafe void InfoCenterHost_Dtor(InfoCenterHost* self)
    {
        InfoCenterImp* imp = *(InfoCenterImp**)self;
        if (imp != null)
        {
            InfoCenterImp_Dtor(imp);
            delete(imp);
        }
        *(InfoCenterImp**)self = null;
    }

    internal static unsafe void* InfoCenterImp_DeletingDtor(InfoCenterImp* self, uint flags)
    {
        InfoCenterImp_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe HWND__* InfoCenterHost_GetHwnd(InfoCenterHost* self)
    {
        // The Imp pointer is passed on without a check; InfoCenterImp_GetHwnd never reads it and
        // takes the handle from ComponentManager.
        return InfoCenterImp_GetHwnd(*(InfoCenterImp**)self);
    }

    internal static unsafe void InfoCenterHost_ExecuteAndHideItems(InfoCenterHost* self)
    {
        InfoCenterImp* imp = *(InfoCenterImp**)self;
        if (imp != null)
        {
            InfoCenterImp_ExecuteAndHideItems(imp);
        }
    }

    internal static void OnRequestAuthorizedURL(object sender, RequestExchangeButtonUrlEventArgs args)
    {
        // Every request gets the same fixed address, whatever the args carried in.
        args.FullUrl = "http://apps.exchange.autodesk.com/SCFD/Home/Index";
    }

    internal static unsafe void InfoCenterImp_Dtor(InfoCenterImp* self)
    {
        ComponentManager.InfoCenterToolBar.InfoToolbarButtonClicked -= ButtonClickedEvent;
    }

    internal static unsafe HWND__* InfoCenterImp_GetHwnd(InfoCenterImp* self)
    {
        return (HWND__*)ComponentManager.InfoCenterToolBarHost.Handle.ToPointer();
    }

    /// <summary>
    /// Casts the toolbar to ToolBarControl to reach its item list; an index outside that list
    /// throws.
    /// </summary>
    internal static unsafe void InfoCenterImp_SetItemVisible(InfoCenterImp* self, int index, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool visible)
    {
        ((Autodesk.Private.Windows.ToolBars.ToolBarControl)ComponentManager.InfoCenterToolBar).Source.Items[index].IsVisible = visible;
    }

    internal static unsafe void InfoCenterImp_ExecuteAndHideItems(InfoCenterImp* self)
    {
        InfoToolbar infoToolbar = ComponentManager.InfoCenterToolBar;
        // Item 1 is the second item, so the toolbar needs at least two items or the indexing
        // throws.
        RibbonItem item = ((Autodesk.Private.Windows.ToolBars.ToolBarControl)infoToolbar).Source.Items[1];
        infoToolbar.Execute(item);
        // Hiding comes after Execute, so the item runs while it is still visible; index 1 is
        // hidden before index 0.
        InfoCenterImp_SetItemVisible(self, 1, false);
        InfoCenterImp_SetItemVisible(self, 0, false);
    }
}
