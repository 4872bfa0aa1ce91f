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
        [FixedAddressValueType]
        internal static bool bne;
        [FixedAddressValueType]
        internal static bool bnl;
        [FixedAddressValueType]
        internal static bool bnc;
        [FixedAddressValueType]
        internal static bool bni;
        [FixedAddressValueType]
        internal static int bnf;
        [FixedAddressValueType]
        internal static delegate*<void>* bnv;
        [FixedAddressValueType]
        internal static delegate*<void>* bnz;
        [FixedAddressValueType]
        internal static uint bnw;
        [FixedAddressValueType]
        internal static uint __scrt_native_dllmain_reason;
        [FixedAddressValueType]
        internal static __scrt_native_startup_state __scrt_current_native_startup_state;
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool hef();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool heg();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void hej();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void hex(LanguageSupport* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void hfa();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _app_exit_callback();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _exit_callback();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void bsf(UnmanagedDataForThisPtrHolder* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int bvz(abh* p0, ExternalNames.DotNetModuleArguments* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int bwa(rw* p0, IUnknown* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void bxf(_bstr_t.Data_t* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void bxs(void* p0, uint p1, void* p2, uint p3);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void __ehvec_dtor(void* p0, uint p1, uint p2, delegate*<void*, void> p3);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern gg* btt(gg* p0, int p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern gg* hox(gg* p0, gg* p1);
        #endregion
        #region Method definitions
        [SecurityCritical]
        internal static void hfm(object value)
        {
            LockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
        }
        [SecurityCritical]
        internal static object hfn()
        {
            ValueType handle = GetLockHandle();
            return handle == null ? null : ((GCHandle)handle).Target;
        }
        [SecurityCritical]
        internal static void hfo()
        {
            ((GCHandle)GetLockHandle()).Free();
            LockHandle = null;
        }
        internal static object bsk(int unknownPtr)
        {
            return Marshal.GetObjectForIUnknown(new IntPtr(unknownPtr));
        }
        #endregion
    }
