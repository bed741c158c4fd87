/*
 * Destroys ribbon tab hosts, whose first field points to a GCRootRibbonTab: the destructor frees
 * that handle and its block, and the deleting destructor also frees the host when bit 0 of flags
 * is set.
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

using CrtImplementationDetails;
using NativeTypes;

internal partial class Module1
{
    /// <summary>
    /// The tab host's Imp is the GC root of its ribbon tab.
    /// </summary>
    internal static unsafe void RibbonTabHost_Dtor(RibbonTabHost* self)
    {
        GCRootRibbonTab* imp = *(GCRootRibbonTab**)self;
        if (imp != null)
        {
            GCRootRibbonTab_Free(imp);
            // The handle is freed before its block, and the slot is cleared so a repeat call finds
            // null.
            delete(imp);
        }
        *(GCRootRibbonTab**)self = null;
    }

    internal static unsafe void* RibbonTabHost_DeletingDtor(RibbonTabHost* self, uint flags)
    {
        RibbonTabHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }
}
