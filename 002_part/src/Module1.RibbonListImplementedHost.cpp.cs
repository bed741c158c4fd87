/*
 * Destroys a ribbon list host by treating it as the RibbonItemHost it begins with, and frees the
 * host block too when bit 0 of flags is set.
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
    internal static unsafe void RibbonListHost_Dtor(RibbonListHost* self)
    {
        RibbonItemHost_Dtor((RibbonItemHost*)self);
    }

    internal static unsafe void* RibbonListHost_DeletingDtor(RibbonListHost* self, uint flags)
    {
        RibbonListHost_Dtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }
}
