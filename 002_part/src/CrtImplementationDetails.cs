/*
 * Provides the module's load and unload support: a ModuleInitializer attribute, load-progress
 * enums, exceptions for a failed module load, and ModuleUninitializer, which collects cleanup
 * callbacks and runs them when the AppDomain unloads or the process exits. The uninitializer is
 * one static instance whose constructor hooks both events, so a callback passed to AddHandler is
 * queued from then on. Callbacks run newest first, under the same lock that guards registration.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace System.Runtime.CompilerServices
{
    // net48 lacks the attribute; the compiler needs only its name.
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace CrtImplementationDetails
{
    internal enum Progress
    {
        NotStarted,
        Started,
        Finished,
    }

    internal enum __scrt_native_startup_state
    {
        uninitialized,
        initializing,
        initialized,
    }

    // The step text of the current load phase, in a GCRootString.
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct LanguageSupport { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct ModuleGlobals { }

    internal class ThisModule
    {
    }

    internal class ModuleLoadException : Exception
    {
        internal ModuleLoadException(string message) : base(message)
        {
        }

        internal ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Carries two failures: the inner exception of the load, and a second one raised while
    /// handling it, kept in NestedException.
    /// </summary>
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
            : base(message, innerException)
        {
            NestedException = nestedException;
        }

        internal Exception NestedException { get; }
    }

    internal class ModuleUninitializer
    {
        /// <summary>
        /// Created when the class is first used, and that first use also subscribes Uninitialize to
        /// both AppDomain events.
        /// </summary>
        internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();
        private readonly List<EventHandler> handlers = new List<EventHandler>();

        private ModuleUninitializer()
        {
            AppDomain.CurrentDomain.DomainUnload += Uninitialize;
            AppDomain.CurrentDomain.ProcessExit += Uninitialize;
        }

        internal void AddHandler(EventHandler handler)
        {
            lock (handlers)
            {
                handlers.Add(handler);
            }
        }

        // Handlers run last registered first, as the modules unload in the reverse of their load.
        private void Uninitialize(object source, EventArgs arguments)
        {
            lock (handlers)
            {
                // Counting down from Count - 1 gives reverse registration order: handlers A then B
                // run as B, A. An exception from one handler leaves the handlers registered before
                // it unrun.
                for (int index = handlers.Count - 1; index >= 0; index--)
                {
                    handlers[index](source, arguments);
                }
            }
        }
    }
}
