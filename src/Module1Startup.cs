/*
 * Declares the start-up state of a module that mixes native and managed code, the native functions
 * that its managed code calls, and helpers that keep a lock object alive through a GCHandle stored
 * as a raw pointer. The extern methods have no managed body: MethodImplOptions.Unmanaged marks
 * them as native code. For one handle, the helpers are called in the order AllocateLockHandle,
 * GetLockObject, FreeLockHandle. GetLockObject reads the handle through GetLockHandle, and
 * FreeLockHandle frees it and clears LockHandle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

    // Any type of this module: GetThisModuleHandle reads the module from it.
    internal class ThisModule
    {
    }

    internal unsafe partial class Module1
    {
        #region Field declarations
        /// <summary>
        /// FixedAddressValueType keeps each of these statics at one address for its whole lifetime,
        /// so a pointer to it stays valid.
        /// </summary>
        [FixedAddressValueType]
        internal static bool DefaultDomainInitializedPerProcess;
        [FixedAddressValueType]
        internal static bool DefaultDomainInitializedNativeFromCctor;
        [FixedAddressValueType]
        internal static bool DefaultDomainEntered;
        [FixedAddressValueType]
        internal static bool DefaultDomainInitializedNative;
        [FixedAddressValueType]
        internal static int AllDomainsCount;
        [FixedAddressValueType]
        internal static delegate*<void>* __onexitbegin_m;
        [FixedAddressValueType]
        internal static delegate*<void>* __onexitend_m;
        [FixedAddressValueType]
        internal static uint __exit_list_size;
        [FixedAddressValueType]
        internal static uint __scrt_native_dllmain_reason;
        [FixedAddressValueType]
        internal static __scrt_native_startup_state __scrt_current_native_startup_state;
        /// <summary>
        /// MarshalAs U1 returns the bool as a one-byte value, the size of a native C++ bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool DefaultDomainHasPerProcess();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool DefaultDomainHasNative();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void InitializeDefaultDomain();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DoInitializeLanguageSupport(LanguageSupport* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void UninitializeDefaultDomain();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _app_exit_callback();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _exit_callback();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyUnmanagedDataForThisPtrHolder(UnmanagedDataForThisPtrHolder* p0);
        /// <summary>
        /// Both QueryInterface wrappers return an int status; nothing here turns a failure into an
        /// exception, so the caller must check the value.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int ModuleArgumentsPtrQueryInterface(DotNetModuleArgumentsPtr* p0, ExternalNames.DotNetModuleArguments* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int ObjectHolderPtrQueryInterface(ITSDotNetObjectHolderPtr* p0, IUnknown* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void BstrDataRelease(_bstr_t.Data_t* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void memcpy_s(void* p0, uint p1, void* p2, uint p3);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void __ehvec_dtor(void* p0, uint p1, uint p2, delegate*<void*, void> p3);
        /// <summary>
        /// C# picks between the two UnknownPtrAssign overloads by the type of the second argument,
        /// so a literal 0 selects the int one.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern IUnknownPtr* UnknownPtrAssign(IUnknownPtr* p0, int p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern IUnknownPtr* UnknownPtrAssign(IUnknownPtr* p0, IUnknownPtr* p1);
        #endregion
        #region Method definitions
        [SecurityCritical]
        internal static void AllocateLockHandle(object value)
        {
            // GCHandle.Alloc with no type makes a normal handle, which keeps value from being
            // collected until the handle is freed; its IntPtr form is kept as a void*.
            LockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
        }
        [SecurityCritical]
        internal static object GetLockObject()
        {
            // GetLockHandle gives either null, which yields a null lock object, or the handle
            // boxed as a ValueType, which is unboxed to GCHandle to read its Target.
            ValueType handle = GetLockHandle();
            return handle == null ? null : ((GCHandle)handle).Target;
        }
        [SecurityCritical]
        internal static void FreeLockHandle()
        {
            ((GCHandle)GetLockHandle()).Free();
            // Cleared after Free so that LockHandle no longer names a freed handle.
            LockHandle = null;
        }
        internal static object GetObjectForIUnknown(int unknownPtr)
        {
            // The int is widened to an IntPtr with the same address, and the result is the runtime
            // callable wrapper for that COM object.
            return Marshal.GetObjectForIUnknown(new IntPtr(unknownPtr));
        }
        #endregion
    }
