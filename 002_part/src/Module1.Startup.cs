/*
 * Runs the module's start-up and shut-down. ModuleConstructor builds a LanguageSupport, whose one
 * field is a GC handle to an error message, and LanguageSupport_Initialize counts the app domain.
 * It then sets up the process-wide part once (native start flags and the process exit list) and
 * this domain's exit list, and registers DomainUnload. Each stage first stores its own failure
 * message, so a ModuleLoadException names the last stage reached. On unload, each domain runs its
 * own exit list, and the last domain to leave also runs the process list and ends the C runtime.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

using CrtImplementationDetails;
using NativeTypes;

internal unsafe partial class Module1
{
    [FixedAddressValueType]
    internal static ModuleGlobals s_moduleGlobals;
    /// <summary>
    /// Set to 1 by the first DomainUnload through Interlocked.Exchange, so the unload work runs
    /// only once; ResetUninitialized sets it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int Uninitialized;
    [FixedAddressValueType]
    internal static Progress InitializedVtables;
    /// <summary>
    /// Started and Finished bracket the native start in InitializeDefaultAppDomain.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress InitializedNative;
    /// <summary>
    /// Becomes 1 once LanguageSupport_InitializeModule has finished; DomainUnload does nothing
    /// while it is 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int Initialized;
    [FixedAddressValueType]
    internal static bool IsDefaultDomain;
    [FixedAddressValueType]
    internal static Progress InitializedPerProcess;
    /// <summary>
    /// Started while this domain's exit list is being set up, and Finished once the list exists.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress InitializedPerAppDomain;
    /// <summary>
    /// Begin and end pointers of the per-app-domain exit list are kept encoded with EncodePointer
    /// and must be decoded before use. The lists hold function pointers typed as void*, since Mono
    /// cannot compile code that names a pointer to a function pointer.
    /// </summary>
    [FixedAddressValueType]
    internal static void** __onexitend_app_domain;
    /// <summary>
    /// IntPtr value of a GCHandle to the lock object, or null when there is none.
    /// </summary>
    [FixedAddressValueType]
    internal static void* LockHandle;
    /// <summary>
    /// One reference per exit list set up; the lock object is released when the count reaches 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int LockRefCount;
    /// <summary>
    /// Slot capacity of this domain's exit list: 32 once set up, and 0 when there is no list, which
    /// _app_exit_callback checks.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;
    [FixedAddressValueType]
    internal static void** __onexitbegin_app_domain;
    /// <summary>
    /// Encoded begin and end of the process exit list; equal values mean the list is empty.
    /// </summary>
    [FixedAddressValueType]
    internal static void** __onexitbegin_m;
    [FixedAddressValueType]
    internal static void** __onexitend_m;
    /// <summary>
    /// Capacity of the process exit list; 0 means it was never set up or has already been run.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size;
    /// <summary>
    /// Counts the app domains that loaded the module; the last one to unload releases the default
    /// domain.
    /// </summary>
    [FixedAddressValueType]
    internal static int AppDomainCount;
    /// <summary>
    /// The native DllMain reason that __scrt_is_safe_for_managed_code checks.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __scrt_native_dllmain_reason;
    /// <summary>
    /// Moves from initializing to initialized during start, and back to uninitialized after _cexit.
    /// </summary>
    [FixedAddressValueType]
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;
    /// <summary>
    /// True once the process exit list exists; UninitializeDefaultDomain clears it.
    /// </summary>
    [FixedAddressValueType]
    internal static bool PerProcessReady;
    /// <summary>
    /// True once the native start has been marked done.
    /// </summary>
    [FixedAddressValueType]
    internal static bool NativeReady;
    /// <summary>
    /// Tells UninitializeDefaultDomain whether _cexit must be called.
    /// </summary>
    [FixedAddressValueType]
    internal static bool CrtStarted;
    /// <summary>
    /// Set by the domain that did the default-domain start; NeedsUninitialization returns it, so
    /// the release happens only after a start.
    /// </summary>
    [FixedAddressValueType]
    internal static bool Entered;

    /// <summary>
    /// The module's start, as the native module's static constructor was.
    /// </summary>
    [ModuleInitializer]
    [SecuritySafeCritical]
    internal static void ModuleConstructor()
    {
        LanguageSupport languageSupport;
        // The constructor allocates the message handle that each stage writes into.
        LanguageSupport_Ctor(&languageSupport);
        try
        {
            LanguageSupport_Initialize(&languageSupport);
        }
        finally
        {
            // The handle is freed whether or not start-up threw, after any ModuleLoadException has
            // already read the message.
            LanguageSupport_Dtor(&languageSupport);
        }
    }

    /// <summary>
    /// Destroys count elements of size bytes from the last to the first, as C++ destroys an array.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void __ehvec_dtor(void* ptr, ulong size, ulong count, delegate*<void*, void> destructor)
    {
        // Starts one past the last element: with size 8 and count 3 it begins at ptr + 24 and
        // destroys the elements at offsets 16, 8 and 0.
        byte* element = (byte*)ptr + size * count;
        while (count > 0ul)
        {
            count--;
            element -= size;
            destructor(element);
        }
    }

    // The module keeps process-wide state (the process exit list) and links the C runtime.
    internal static bool HasPerProcess()
    {
        return true;
    }

    internal static bool HasNative()
    {
        return true;
    }

    [SecurityCritical]
    internal static void LanguageSupport_InitializeModule(LanguageSupport* self)
    {
        IsDefaultDomain = AppDomain.CurrentDomain.IsDefaultAppDomain();
        LanguageSupport_InitializeDefaultAppDomain(self);
        // From here on, a failure is reported as an error during app-domain initialization.
        GCRootString_Set((GCRootString*)self, "The C++ module failed to load during appdomain initialization.\n");
        InitializedPerAppDomain = Progress.Started;
        // Sets up this domain's exit list, which takes a lock reference.
        _initatexit_app_domain();
        InitializedPerAppDomain = Progress.Finished;
        // DomainUnload is registered only after both exit lists have been set up.
        LanguageSupport_InitializeUninitializer(self);
        // Marks the whole start as done; DomainUnload acts only after this.
        Initialized = 1;
    }

    /// <summary>
    /// Starts the C runtime and sets up the process exit list, each once per process.
    /// </summary>
    [SecurityCritical]
    internal static void InitializeDefaultAppDomain()
    {
        // A later domain finds both parts ready and skips the block, so Entered is set only by the
        // domain that does the work.
        if (NeedsInitialization())
        {
            Entered = true;
            if (HasNative() && !NativeReady)
            {
                InitializedNative = Progress.Started;
                // The state steps from initializing to initialized, with nothing else running
                // between the two here.
                __scrt_current_native_startup_state = __scrt_native_startup_state.initializing;
                CrtStarted = true;
                __scrt_current_native_startup_state = __scrt_native_startup_state.initialized;
                NativeReady = true;
                InitializedNative = Progress.Finished;
            }
            if (HasPerProcess() && !PerProcessReady)
            {
                InitializedPerProcess = Progress.Started;
                // Creates the process exit list, which takes a lock reference.
                _initatexit_m();
                PerProcessReady = true;
                InitializedPerProcess = Progress.Finished;
            }
        }
    }

    /// <summary>
    /// Runs in the last domain to unload; only one domain runs here, the default one.
    /// </summary>
    [SecurityCritical]
    internal static void ReleaseDefaultDomain()
    {
        // Does nothing unless this process went through the work in InitializeDefaultAppDomain.
        if (NeedsUninitialization())
        {
            Entered = false;
            UninitializeDefaultDomain(null);
        }
    }

    /// <summary>
    /// Runs the process exit list, last entry first, frees it and drops its lock reference.
    /// </summary>
    [SecurityCritical]
    internal static void _exit_callback()
    {
        // A size of 0 means the list was never set up or has already run, so a second call does
        // nothing.
        if (__exit_list_size != 0ul)
        {
            RunExitList(__onexitbegin_m, __onexitend_m);
            __onexitbegin_m = null;
            __onexitend_m = null;
            __exit_list_size = 0ul;
            // Drops the lock reference taken by _initatexit_m.
            UninitializeLock();
        }
    }

    [SecurityCritical]
    internal static void _app_exit_callback()
    {
        // Does for this domain's exit list what _exit_callback does for the process list: runs it,
        // frees it and drops its lock reference.
        if (__exit_list_size_app_domain != 0ul)
        {
            RunExitList(__onexitbegin_app_domain, __onexitend_app_domain);
            __onexitbegin_app_domain = null;
            __onexitend_app_domain = null;
            __exit_list_size_app_domain = 0ul;
            UninitializeLock();
        }
    }

    [SecurityCritical]
    internal static void RunExitList(void** encodedBegin, void** encodedEnd)
    {
        // The stored pointers are encoded and must be decoded before the list can be walked.
        void** begin = (void**)DecodePointer(encodedBegin);
        void** end = (void**)DecodePointer(encodedEnd);
        // Walks back from the end, so the entry registered last runs first; null entries are
        // skipped.
        while (end > begin)
        {
            end--;
            if (*end != null)
            {
                ((delegate*<void>)*end)();
            }
        }
        // Frees the block that _initatexit_m or _initatexit_app_domain allocated.
        Marshal.FreeHGlobal(new IntPtr(begin));
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static object GetLockObject()
    {
        // GetLockHandle gives a boxed GCHandle or null, and null yields no lock object.
        ValueType handle = GetLockHandle();
        return handle != null ? ((GCHandle)handle).Target : null;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void SetLockObjectHandle(object value)
    {
        // Stores a new normal handle to value; the object stays alive until ReleaseLockObject
        // frees the handle.
        LockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ReleaseLockObject()
    {
        if (LockHandle != null)
        {
            GCHandle.FromIntPtr(new IntPtr(LockHandle)).Free();
            LockHandle = null;
        }
    }

    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
    {
        // Forwards with count widened to ulong.
        __ehvec_dtor(ptr, size, (ulong)count, destructor);
    }

    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        // Reasons 0 and 1 are DLL_PROCESS_DETACH and DLL_PROCESS_ATTACH, during which managed code
        // is reported unsafe; any other value, including 2 and 3, counts as safe.
        switch (__scrt_native_dllmain_reason)
        {
            case 0:
            case 1:
                return false;
        }
        return true;
    }

    [SecuritySafeCritical]
    internal static int DoNothing(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        // True while the process exit list is missing, or while the native start is neither done
        // nor under way.
        return (HasPerProcess() && !PerProcessReady)
            || (HasNative() && !NativeReady && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsUninitialization()
    {
        return Entered;
    }

    internal static void ResetInitialized()
    {
        // Each Reset function returns one flag to its starting value.
        Initialized = 0;
    }

    internal static void ResetUninitialized()
    {
        Uninitialized = 0;
    }

    internal static void ResetIsDefaultDomain()
    {
        IsDefaultDomain = false;
    }

    internal static void ResetInitializedPerProcess()
    {
        InitializedPerProcess = Progress.NotStarted;
    }

    internal static void ResetInitializedVtables()
    {
        InitializedVtables = Progress.NotStarted;
    }

    internal static void ResetInitializedPerAppDomain()
    {
        InitializedPerAppDomain = Progress.NotStarted;
    }

    internal static void ResetInitializedNative()
    {
        InitializedNative = Progress.NotStarted;
    }

    [SecuritySafeCritical]
    internal static void LanguageSupport_InitializeDefaultAppDomain(LanguageSupport* self)
    {
        // Stored before the attempt, so a failure inside names the default-domain stage.
        GCRootString_Set((GCRootString*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultAppDomain();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void LanguageSupport_InitializeUninitializer(LanguageSupport* self)
    {
        GCRootString_Set((GCRootString*)self, "The C++ module failed to load during registration for the unload events.\n");
        // The stored message ties this stage to registering for the unload events through
        // ModuleUninitializer.
        RegisterModuleUninitializer(new EventHandler(DomainUnload));
    }

    [SecurityCritical]
    internal static void UninitializeAppDomain()
    {
        _app_exit_callback();
    }

    [SecurityCritical]
    internal static int UninitializeDefaultDomain(void* cookie)
    {
        // Runs the process exit list before the C runtime's own exit work.
        _exit_callback();
        PerProcessReady = false;
        // _cexit runs only when the C runtime was marked started, and clearing the flag keeps it
        // from running twice.
        if (CrtStarted)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            CrtStarted = false;
        }
        // With both Ready flags false, NeedsInitialization becomes true again.
        NativeReady = false;
        return 0;
    }

    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static void DomainUnload(object source, EventArgs arguments)
    {
        // Initialized stays 0 when start-up failed, leaving nothing to undo, and the exchange lets
        // only the first of several unload calls through.
        if (Initialized != 0 && Interlocked.Exchange(ref Uninitialized, 1) == 0)
        {
            // With two domains loaded the count is 2: the first unload brings it to 1 and runs
            // only its own list, and the second brings it to 0 and also releases the process part.
            bool lastDomain = Interlocked.Decrement(ref AppDomainCount) == 0;
            UninitializeAppDomain();
            if (lastDomain)
            {
                ReleaseDefaultDomain();
            }
        }
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void LanguageSupport_Cleanup(LanguageSupport* self, Exception innerException)
    {
        try
        {
            // Undoes the count taken by LanguageSupport_Initialize, then does the same work as
            // DomainUnload.
            bool lastDomain = Interlocked.Decrement(ref AppDomainCount) == 0;
            UninitializeAppDomain();
            if (lastDomain)
            {
                ReleaseDefaultDomain();
            }
        }
        catch (Exception nestedException)
        {
            // A failure during cleanup is thrown together with the start-up failure that led to
            // it.
            ThrowNestedModuleLoadException(innerException, nestedException);
        }
        catch
        {
            // Catches throws that are not Exception objects, which carry nothing to pass on.
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    [SecurityCritical]
    internal static LanguageSupport* LanguageSupport_Ctor(LanguageSupport* self)
    {
        GCRootString_Alloc((GCRootString*)self);
        return self;
    }

    [SecurityCritical]
    internal static void LanguageSupport_Dtor(LanguageSupport* self)
    {
        GCRootString_Free((GCRootString*)self);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void LanguageSupport_Initialize(LanguageSupport* self)
    {
        bool countIncremented = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // The general message covers a failure before any stage sets a message of its own.
            GCRootString_Set((GCRootString*)self, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The increment sits in a finally inside a constrained region, so a thread abort
            // cannot land between the increment and setting countIncremented.
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref AppDomainCount);
                countIncremented = true;
            }
            LanguageSupport_InitializeModule(self);
        }
        catch (Exception exception)
        {
            // Cleanup runs only if the count was raised, so a failure before that point does not
            // lower it.
            if (countIncremented)
            {
                LanguageSupport_Cleanup(self, exception);
            }
            // The message is whichever stage message was stored last.
            ThrowModuleLoadException(GCRootString_Get((GCRootString*)self), exception);
        }
        catch
        {
            if (countIncremented)
            {
                LanguageSupport_Cleanup(self, null);
            }
            ThrowModuleLoadException(GCRootString_Get((GCRootString*)self), null);
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static ValueType GetLockHandle()
    {
        if (LockHandle != null)
        {
            // Returns the handle boxed, so callers can test it against null.
            return GCHandle.FromIntPtr(new IntPtr(LockHandle));
        }
        return null;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void SetLockObject(object value)
    {
        // The slot is cleared before the new handle is stored.
        LockHandle = null;
        SetLockObjectHandle(value);
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockInitialized()
    {
        return GetLockObject() != null;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void AddLockRef()
    {
        // The first reference creates the lock object and starts the count from 0.
        if (!IsLockInitialized())
        {
            SetLockObject(new object());
            LockRefCount = 0;
        }
        LockRefCount = LockRefCount + 1;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void RemoveLockRef()
    {
        // When the count reaches 0 the lock object's handle is freed, and IsLockInitialized turns
        // false.
        LockRefCount = LockRefCount - 1;
        if (LockRefCount == 0)
        {
            ReleaseLockObject();
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void LockEnter()
    {
        // Monitor.Enter throws on a null object, which is why TryLockEnter checks for the lock
        // first.
        Monitor.Enter(GetLockObject());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void LockExit()
    {
        Monitor.Exit(GetLockObject());
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryLockEnter()
    {
        bool entered = false;
        if (IsLockInitialized())
        {
            LockEnter();
            entered = true;
        }
        return entered;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryLockExit()
    {
        bool exited = false;
        if (IsLockInitialized())
        {
            LockExit();
            exited = true;
        }
        return exited;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeLock()
    {
        // True when the lock object exists after the reference has been added.
        AddLockRef();
        return IsLockInitialized();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void UninitializeLock()
    {
        RemoveLockRef();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static int _initatexit_m()
    {
        int result = 0;
        if (InitializeLock())
        {
            // 256 bytes hold 32 slots of 8-byte pointers, which is where the size of 32 comes
            // from.
            IntPtr memory = Marshal.AllocHGlobal(256);
            // Begin and end are stored encoded, and equal values mean an empty list.
            __onexitbegin_m = (void**)EncodePointer(memory.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32ul;
            // Returns 0 when the lock could not be set up, and in that case no list is allocated.
            result = 1;
        }
        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static int _initatexit_app_domain()
    {
        if (InitializeLock())
        {
            // Same layout as the process list: 32 slots in 256 bytes.
            IntPtr memory = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (void**)EncodePointer(memory.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32ul;
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetModuleHandle()
    {
        // The module that declares ThisModule, whose metadata tokens ResolveMethodHandle looks up.
        return typeof(ThisModule).Module.ModuleHandle;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static delegate*<void*> ResolveMethodHandle(delegate*<void*> methodToken)
    {
        ModuleHandle module = GetModuleHandle();
        // The pointer value is read as a metadata token, keeping only its low 32 bits, and the
        // method is resolved in this module.
        RuntimeMethodHandle method = module.ResolveMethodHandle((int)(nint)methodToken);
        // The method's native entry address is returned as a callable function pointer.
        IntPtr functionPointer = method.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
