/*
 * Gives native code one ApplicationMenuHost, made by ApplicationMenuHost_Create and kept in
 * s_applicationMenuHost, whose first field points to an ApplicationMenuImp. Each public call reads
 * that pointer and forwards to the matching ApplicationMenuImp_ method. It does nothing when the
 * pointer is null, so calls made after ApplicationMenuHost_Dtor are no-ops. Release runs the
 * destructor, which destroys and frees the Imp, and then frees the host block itself.
 */
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Threading;
using System.Xml.XPath;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using System.Windows.Markup;
using CrtImplementationDetails;
using NativeTypes;

internal unsafe partial class Module1
{
    internal static unsafe ApplicationMenuHost* ApplicationMenuHost_Ctor(ApplicationMenuHost* self)
    {
        *(ApplicationMenuImp**)self = null;
        // The Imp slot already holds null at this point, so if anything below throws, the host has
        // no stale Imp pointer.
        ApplicationMenuImp* memory = (ApplicationMenuImp*)@new((ulong)sizeof(ApplicationMenuImp));
        // impConstructed turns true only after the Imp constructor has returned; if it throws, the
        // finally frees the raw memory before the exception moves on.
        bool impConstructed = false;
        ApplicationMenuImp* imp;
        try
        {
            if (memory != null)
            {
                imp = ApplicationMenuImp_Ctor(memory);
                impConstructed = true;
            }
            else
            {
                // With no memory the host keeps a null Imp, and every forwarding call then does
                // nothing.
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
        *(ApplicationMenuImp**)self = imp;
        return self;
    }

    internal static unsafe void ApplicationMenuHost_Dtor(ApplicationMenuHost* self)
    {
        ApplicationMenuImp* imp = *(ApplicationMenuImp**)self;
        if (imp != null)
        {
            // The Imp is destroyed before its memory is freed, which reverses the order of
            // construction.
            ApplicationMenuImp_Dtor(imp);
            delete(imp);
        }
        *(ApplicationMenuImp**)self = null;
    }

    internal static unsafe void ApplicationMenuHost_Release()
    {
        if (s_applicationMenuHost != null)
        {
            ApplicationMenuHost_Dtor(s_applicationMenuHost);
            // Dtor runs first, so the Imp is freed before the host block that points to it.
            delete(s_applicationMenuHost);
        }
        // Clearing the static makes GetInstance return null afterwards and turns a second Release
        // into a no-op.
        s_applicationMenuHost = null;
    }

    internal static unsafe void* ApplicationMenuHost_DeletingDtor(ApplicationMenuHost* self, uint flags)
    {
        // Always destroys the Imp; bit 0 of flags also frees the host memory.
        ApplicationMenuHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// The single host made by Create; null before Create and after Release.
    /// </summary>
    internal static unsafe ApplicationMenuHost* s_applicationMenuHost;

    internal static unsafe ApplicationMenuHost* ApplicationMenuHost_Create()
    {
        // A second Create replaces the stored pointer without releasing the host it held before.
        s_applicationMenuHost = ApplicationMenuHost_Ctor((ApplicationMenuHost*)@new((ulong)sizeof(ApplicationMenuHost)));
        return s_applicationMenuHost;
    }

    internal static unsafe ApplicationMenuHost* ApplicationMenuHost_GetInstance()
    {
        return s_applicationMenuHost;
    }

    internal static unsafe void ApplicationMenuHost_Setup(ApplicationMenuHost* self)
    {
        ApplicationMenuImp* imp = *(ApplicationMenuImp**)self;
        if (imp != null)
        {
            ApplicationMenuImp_Setup(imp);
        }
    }

    internal static unsafe void ApplicationMenuHost_SetupMinimal(ApplicationMenuHost* self)
    {
        ApplicationMenuImp* imp = *(ApplicationMenuImp**)self;
        if (imp != null)
        {
            ApplicationMenuImp_SetupMinimal(imp);
        }
    }

    internal static unsafe void ApplicationMenuHost_LoadMenuContent(ApplicationMenuHost* self, char* pszFile)
    {
        ApplicationMenuImp* imp = *(ApplicationMenuImp**)self;
        if (imp != null)
        {
            ApplicationMenuImp_LoadMenuContent(imp, pszFile);
        }
    }

    internal static unsafe void ApplicationMenuHost_AddRecentDocument(ApplicationMenuHost* self, char* pszFile)
    {
        ApplicationMenuImp* imp = *(ApplicationMenuImp**)self;
        if (imp != null)
        {
            ApplicationMenuImp_AddRecentDocument(imp, pszFile);
        }
    }

    internal static unsafe void ApplicationMenuHost_ClearRecentDocuments(ApplicationMenuHost* self)
    {
        ApplicationMenuImp* imp = *(ApplicationMenuImp**)self;
        if (imp != null)
        {
            ApplicationMenuImp_ClearRecentDocuments(imp);
        }
    }
}
