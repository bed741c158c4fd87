/*
 * Gives native code handles to managed ribbon items. RibbonItemHost_Ctor wraps one item in a
 * RibbonItemImp whose only field is a GC handle, so the item stays reachable as long as the host
 * lives. RibbonItemHost_GetImp and RibbonItemImp_GetItem lead back to the item, as
 * QuickAccessToolBarHost_AddItem does. Each specific host (combo, label, button, panel and the
 * rest) is cast to RibbonItemHost and torn down by RibbonItemHost_Dtor, which relies on the Imp
 * pointer being its first field. Every deleting destructor runs the destructor and, when bit 0 of
 * flags is set, frees the host block as well.
 */
using NativeTypes;

internal partial class Module1
{
    /// <summary>
    /// Wraps a ribbon item for the native host; the item stays alive until the host is destroyed.
    /// </summary>
    internal static unsafe RibbonItemHost* RibbonItemHost_Ctor(RibbonItemHost* self, Autodesk.Windows.RibbonItem item)
    {
        *(RibbonItemImp**)self = null;
        // Eight bytes hold the Imp's GCRootRibbonItem handle.
        RibbonItemImp* memory = (RibbonItemImp*)@new((ulong)sizeof(RibbonItemImp));
        // When the Imp constructor throws, the finally frees its memory and the host's Imp slot
        // keeps the null written above.
        bool impConstructed = false;
        RibbonItemImp* imp;
        try
        {
            if (memory != null)
            {
                imp = RibbonItemImp_Ctor(memory, item);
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
        *(RibbonItemImp**)self = imp;
        // Returns self, so allocation and construction can be chained in one expression.
        return self;
    }

    internal static unsafe void RibbonItemHost_Dtor(RibbonItemHost* self)
    {
        RibbonItemImp* imp = *(RibbonItemImp**)self;
        if (imp != null)
        {
            // The handle is freed before the memory, after which the item can be collected once
            // nothing else refers to it.
            RibbonItemImp_Dtor(imp);
            delete(imp);
        }
        *(RibbonItemImp**)self = null;
    }

    internal static unsafe RibbonItemImp* RibbonItemHost_GetImp(RibbonItemHost* self)
    {
        // Null after RibbonItemHost_Dtor; callers such as QuickAccessToolBarHost_AddItem pass the
        // result on directly.
        return *(RibbonItemImp**)self;
    }

    internal static unsafe RibbonItemImp* RibbonItemImp_Ctor(RibbonItemImp* self, Autodesk.Windows.RibbonItem item)
    {
        // The handle gets the item as its target at once, unlike the GC roots elsewhere that start
        // empty and are set later.
        GCRootRibbonItem_Alloc((GCRootRibbonItem*)self, item);
        return self;
    }

    internal static unsafe void RibbonItemImp_Dtor(RibbonItemImp* self)
    {
        GCRootRibbonItem_Free((GCRootRibbonItem*)self);
    }

    internal static unsafe Autodesk.Windows.RibbonItem RibbonItemImp_GetItem(RibbonItemImp* self)
    {
        // Returns the same object that was passed to the constructor.
        return GCRootRibbonItem_Get((GCRootRibbonItem*)self);
    }

    // Each kind of item host is a RibbonItemHost and holds nothing more.

    internal static unsafe void RibbonComboHost_Dtor(RibbonComboHost* self)
    {
        // The cast works because the combo host begins with the RibbonItemHost fields; the same
        // holds for every host type below.
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonLabelHost_Dtor(RibbonLabelHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonCommandItemHost_Dtor(RibbonCommandItemHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonCheckBoxHost_Dtor(RibbonCheckBoxHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonMenuItemHost_Dtor(RibbonMenuItemHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonButtonHost_Dtor(RibbonButtonHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonToggleButtonHost_Dtor(RibbonToggleButtonHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonListButtonHost_Dtor(RibbonListButtonHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonRadioButtonGroupHost_Dtor(RibbonRadioButtonGroupHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonSplitButtonHost_Dtor(RibbonSplitButtonHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonMenuButtonHost_Dtor(RibbonMenuButtonHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonCheckListButtonHost_Dtor(RibbonCheckListButtonHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonSliderHost_Dtor(RibbonSliderHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonSpinnerHost_Dtor(RibbonSpinnerHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonDoubleSpinnerHost_Dtor(RibbonDoubleSpinnerHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonTextBoxHost_Dtor(RibbonTextBoxHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonRowPanelHost_Dtor(RibbonRowPanelHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void RibbonFoldPanelHost_Dtor(RibbonFoldPanelHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void* RibbonItemHost_DeletingDtor(RibbonItemHost* self, uint flags)
    {
        // Bit 0 of flags frees the block after destruction; with it clear, only the Imp is
        // released and the caller keeps the block.
        RibbonItemHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonComboHost_DeletingDtor(RibbonComboHost* self, uint flags)
    {
        // Each deleting destructor below follows this pattern through its own Dtor, which forwards
        // to RibbonItemHost_Dtor.
        RibbonComboHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonLabelHost_DeletingDtor(RibbonLabelHost* self, uint flags)
    {
        RibbonLabelHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonCommandItemHost_DeletingDtor(RibbonCommandItemHost* self, uint flags)
    {
        RibbonCommandItemHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonCheckBoxHost_DeletingDtor(RibbonCheckBoxHost* self, uint flags)
    {
        RibbonCheckBoxHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonMenuItemHost_DeletingDtor(RibbonMenuItemHost* self, uint flags)
    {
        RibbonMenuItemHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonButtonHost_DeletingDtor(RibbonButtonHost* self, uint flags)
    {
        RibbonButtonHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonToggleButtonHost_DeletingDtor(RibbonToggleButtonHost* self, uint flags)
    {
        RibbonToggleButtonHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonListButtonHost_DeletingDtor(RibbonListButtonHost* self, uint flags)
    {
        RibbonListButtonHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonRadioButtonGroupHost_DeletingDtor(RibbonRadioButtonGroupHost* self, uint flags)
    {
        RibbonRadioButtonGroupHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonSplitButtonHost_DeletingDtor(RibbonSplitButtonHost* self, uint flags)
    {
        RibbonSplitButtonHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonMenuButtonHost_DeletingDtor(RibbonMenuButtonHost* self, uint flags)
    {
        RibbonMenuButtonHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonCheckListButtonHost_DeletingDtor(RibbonCheckListButtonHost* self, uint flags)
    {
        RibbonCheckListButtonHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonSliderHost_DeletingDtor(RibbonSliderHost* self, uint flags)
    {
        RibbonSliderHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonSpinnerHost_DeletingDtor(RibbonSpinnerHost* self, uint flags)
    {
        RibbonSpinnerHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonDoubleSpinnerHost_DeletingDtor(RibbonDoubleSpinnerHost* self, uint flags)
    {
        RibbonDoubleSpinnerHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonTextBoxHost_DeletingDtor(RibbonTextBoxHost* self, uint flags)
    {
        RibbonTextBoxHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonRowPanelHost_DeletingDtor(RibbonRowPanelHost* self, uint flags)
    {
        RibbonRowPanelHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* RibbonFoldPanelHost_DeletingDtor(RibbonFoldPanelHost* self, uint flags)
    {
        RibbonFoldPanelHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }
}
