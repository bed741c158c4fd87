internal partial class Module1
{
    /// <summary>
    /// Builds the host's Imp from the status bar window handle; StatusBarImp_Ctor receives the
    /// handle but does not store it.
    /// </summary>
    internal static unsafe StatusBarHost* StatusBarHost_Ctor(StatusBarHost* self, HWND__* hWndApplicationStatusBar)
    {
        // The Imp slot is written only after construction; if the Imp constructor throws, the
        // finally frees the memory and the slot is never written.
        StatusBarImp* memory = (StatusBarImp*)@new((ulong)sizeof(StatusBarImp));
        bool impConstructed = false;
        StatusBarImp* imp;
        try
        {
            if (memory != null)
            {
                imp = StatusBarImp_Ctor(memory, hWndApplicationStatusBar);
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
        *(StatusBarImp**)self = imp;
        return self;
    }

    internal static unsafe void StatusBarHost_Dtor(StatusBarHost* self)
    {
        StatusBarImp* imp = *(StatusBarImp**)self;
        if (imp != null)
        {
            // The Imp is destroyed and then freed, and the slot is cleared so a repeat call finds
            // null.
            StatusBarImp_Dtor(imp);
            delete(imp);
        }
        *(StatusBarImp**)self = null;
    }

    internal static unsafe void* StatusBarImp_DeletingDtor(StatusBarImp* self, uint flags)
    {
        StatusBarImp_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Null until StatusBarHost_Create; nothing in this code clears it.
    /// </summary>
    internal static unsafe StatusBarHost* s_statusBarHost;

    internal static unsafe StatusBarHost* StatusBarHost_Create(HWND__* hWndApplicationStatusBar)
    {
        // The block is allocated, constructed with the window handle and stored as the single
        // instance in one step.
        s_statusBarHost = StatusBarHost_Ctor((StatusBarHost*)@new((ulong)sizeof(StatusBarHost)), hWndApplicationStatusBar);
        return s_statusBarHost;
    }

    internal static unsafe StatusBarHost* StatusBarHost_GetInstance()
    {
        return s_statusBarHost;
    }

    internal static unsafe void* StatusBarHost_DeletingDtor(StatusBarHost* self, uint flags)
    {
        StatusBarHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe StatusBarImp* StatusBarImp_Ctor(StatusBarImp* self, HWND__* hWndApplicationStatusBar)
    {
        return self;
    }

    internal static unsafe void StatusBarImp_Dtor(StatusBarImp* self)
    {
    }
}
