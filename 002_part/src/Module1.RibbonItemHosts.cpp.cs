internal partial class Module1
{
    /// <summary>
    /// Scalar deleting destructor: the destructor always runs, and bit 0 of flags decides whether
    /// the memory is also freed. For example, flags 1 destroys and frees, while flags 0 only
    /// destroys. The same pattern repeats for every host type below.
    /// </summary>
    internal static unsafe void* RibbonItemHost_DeletingDtor(RibbonItemHost* self, uint flags)
    {
        RibbonItemHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Same pattern: destroy always, free only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* RibbonComboHost_DeletingDtor(RibbonComboHost* self, uint flags)
    {
        RibbonComboHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Same pattern: destroy always, free only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* RibbonLabelHost_DeletingDtor(RibbonLabelHost* self, uint flags)
    {
        RibbonLabelHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Same pattern: destroy always, free only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* RibbonCommandItemHost_DeletingDtor(RibbonCommandItemHost* self, uint flags)
    {
        RibbonCommandItemHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Same pattern: destroy always, free only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* RibbonCheckBoxHost_DeletingDtor(RibbonCheckBoxHost* self, uint flags)
    {
        RibbonCheckBoxHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Same pattern: destroy always, free only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* RibbonMenuItemHost_DeletingDtor(RibbonMenuItemHost* self, uint flags)
    {
        RibbonMenuItemHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Same pattern: destroy always, free only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* RibbonButtonHost_DeletingDtor(RibbonButtonHost* self, uint flags)
    {
        RibbonButtonHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Same pattern: destroy always, free only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* RibbonToggleButtonHost_DeletingDtor(RibbonToggleButtonHost* self, uint flags)
    {
        RibbonToggleButtonHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Same pattern: destroy always, free only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* RibbonListButtonHost_DeletingDtor(RibbonListButtonHost* self, uint flags)
    {
        RibbonListButtonHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Same pattern: destroy always, free only when bit 0 of flags is set.
    /// </summary>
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
