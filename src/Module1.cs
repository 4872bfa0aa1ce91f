/*
 * Connects managed code to a native library through one partial class. Fixed-address statics
 * record per-process and per-appdomain start-up progress, and extern declarations bind native
 * constructors, destructors, accessors and Win32 routines. Helper methods wrap COM-style smart
 * pointers, BSTR and VARIANT storage, and reflection metadata. The pointer helpers treat the first
 * 32-bit word of each holder as the interface pointer, and several report a zero word through
 * _com_issue_error. Start-up runs through InitializeLanguageSupport, which raises AllDomainsCount
 * and undoes that in Cleanup on failure; DomainUnload runs the matching teardown once per domain
 * and also tears down process-wide state when the count reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using CrtImplementationDetails;
using DotNetAdapterManagedSupport;
    
    internal unsafe partial class Module1
    {
        #region Field declarations
        /// <summary>
        /// FixedAddressValueType keeps each of these statics at one address for the life of the
        /// domain, so native code can hold pointers to them. Together the fields record how far
        /// each start-up stage has progressed.
        /// </summary>
        [FixedAddressValueType]
        internal static TSAppDomainInitializer appDomainInitializer;
        /// <summary>
        /// Progress of the vtable stage; ResetInitializedVtables returns it to Progress.NotStarted.
        /// </summary>
        [FixedAddressValueType]
        internal static Progress InitializedVtables;
        /// <summary>
        /// Teardown guard for DomainUnload: the first caller swaps it from 0 to 1 with
        /// Interlocked.Exchange, so a repeated unload event for the same domain does nothing.
        /// ResetUninitialized sets it back to 0.
        /// </summary>
        [FixedAddressValueType]
        internal static int Uninitialized;
        /// <summary>
        /// Progress of the native start-up stage; ResetInitializedNative returns it to
        /// Progress.NotStarted.
        /// </summary>
        [FixedAddressValueType]
        internal static Progress InitializedNative;
        /// <summary>
        /// DomainUnload tears nothing down while this is 0, so a domain that never finished
        /// start-up skips the exit callbacks. ResetInitialized zeroes it.
        /// </summary>
        [FixedAddressValueType]
        internal static int Initialized;
        /// <summary>
        /// Progress of the per-process stage; ResetInitializedPerProcess returns it to
        /// Progress.NotStarted.
        /// </summary>
        [FixedAddressValueType]
        internal static Progress InitializedPerProcess;
        /// <summary>
        /// Whether the current domain is the default one; ResetIsDefaultDomain sets it to false.
        /// </summary>
        [FixedAddressValueType]
        internal static bool IsDefaultDomain;
        /// <summary>
        /// Progress of the per-appdomain stage; ResetInitializedPerAppDomain returns it to
        /// Progress.NotStarted.
        /// </summary>
        [FixedAddressValueType]
        internal static Progress InitializedPerAppDomain;
        #pragma warning disable 0169 // never used warning suppression
        /// <summary>
        /// Win32 pointer encoding pair. _atexit_helper and the _initatexit routines store the
        /// exit-list bounds only in encoded form, so every read of those fields has to go through
        /// DecodePointer, and every write through EncodePointer.
        /// </summary>
        [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
        [SecurityCritical]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SuppressUnmanagedCodeSecurity]
        public static extern void* DecodePointer(void* _Ptr);
        /// <summary>
        /// Inverse of DecodePointer; the value it returns is written to __onexitbegin/__onexitend
        /// fields and is not a usable address until it is decoded.
        /// </summary>
        [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        public static extern void* EncodePointer(void* _Ptr);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern std.exception* CopyException(std.exception* p0, std.exception* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyException(std.exception* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyExceptionPtr(std.exception_ptr* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern std.exception_ptr* CopyExceptionPtr(std.exception_ptr* p0, std.exception_ptr* p1);
        /// <summary>
        /// DestroyStdObject and CopyStdObject are overloaded only by pointer type, so the declared
        /// type of the argument picks the native routine.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyStdObject(std.eq* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyStdObject(std.db* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern std.db* CopyStdObject(std.db* p0, std.db* p1);
        /// <summary>
        /// Called by DestroyNarrowString1 to DestroyNarrowString3 after they cast their argument to
        /// narrow string storage.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyStringStorage(std.NarrowString._Bxty* p0);
        /// <summary>
        /// Wide counterpart of DestroyStringStorage, used by DestroyWideString1 to
        /// DestroyWideString3.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyWideStringStorage(std.WideString._Bxty* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern std.eq* CopyStdObject(std.eq* p0, std.eq* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyStdObject(std.jn* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyStdObject(std.jp* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyStdObject(std.jq* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern std.jn* CopyStdObject(std.jn* p0, std.jn* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern std.jp* CopyStdObject(std.jp* p0, std.jp* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern std.jq* CopyStdObject(std.jq* p0, std.jq* p1);
        /// <summary>
        /// Imports from the named native library set SetLastError, so Marshal.GetLastWin32Error
        /// reflects the call just made. This one takes two GUID pointers and an out pointer and
        /// returns an int status that CheckHResult can test.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int CLRCreateInstance(_GUID* p0, _GUID* p1, void** p2);
        /// <summary>
        /// ThisCall imports pass the native object to operate on as the first argument; here p0 is
        /// the holder being constructed and is returned.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TSDotNetObjectHolder* ConstructObjectHolder(TSDotNetObjectHolder* p0, void* p1, ITSDotNetAppDomainHolder* p2, TSDisposeType p3);
        /// <summary>
        /// Constructs an app-domain holder in the memory p0 points to, using the int p1, and
        /// returns p0's type.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TSAppDomainHolder* ConstructAppDomainHolder(TSAppDomainHolder* p0, int p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int MessageBoxW(HWND__* p0, char* p1, char* p2, uint p3);
        /// <summary>
        /// Frees a BSTR; BstrDataFree calls it on the wide slot of a data block before zeroing that
        /// slot.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void SysFreeString(char* p0);
        /// <summary>
        /// Raises a COM error for the given HRESULT. The pointer helpers below call it with a fixed
        /// negative HRESULT when they are asked to dereference an empty holder or when the null
        /// argument is nonzero.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _com_issue_error(int p0);
        /// <summary>
        /// Native allocation used by ConstructBstr for a 12-byte data block and by BstrDataNew;
        /// ConstructBstr treats a null return as allocation failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void* @new(uint p0);
        /// <summary>
        /// Sized delete: DeleteThisPtrHolder passes 24 and BstrDataDelete passes 12 as the size of
        /// the block being freed.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void delete(void* p0, uint p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int CloseHandle(void* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void* CreateFileW(char* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void __CxxUnregisterExceptionObject(void* p0, int p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int __CxxQueryExceptionSize();
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int __CxxDetectRethrow(void* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int __CxxRegisterExceptionObject(void* p0, void* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);
        /// <summary>
        /// Constructs a trace category in place from a narrow character string. The overloads
        /// further down differ only in the pointer type they construct.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.CTraceCategory* ConstructTraceCategory(ATL.CTraceCategory* p0, sbyte* p1);
        /// <summary>
        /// ATL module objects are built and torn down in pairs: ConstructAtlComModule with
        /// DestroyAtlComModule, ConstructAtlWinModule with DestroyAtlWinModule, and the
        /// release-factories pair below.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.CAtlComModule* ConstructAtlComModule(ATL.CAtlComModule* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyAtlComModule(ATL.CAtlComModule* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.CAtlWinModule* ConstructAtlWinModule(ATL.CAtlWinModule* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyAtlWinModule(ATL.CAtlWinModule* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.CAtlReleaseManagedClassFactories* ConstructReleaseManagedClassFactories(ATL.CAtlReleaseManagedClassFactories* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyReleaseManagedClassFactories(ATL.CAtlReleaseManagedClassFactories* p0);
        /// <summary>
        /// Constructs a lock guard in place over a Lockable pointer with an access type and a flag;
        /// DestroyLocker is its counterpart.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern Locker* ConstructLocker(Locker* p0, Lockable** p1, LockAccessType p2, [MarshalAs(UnmanagedType.U1)] bool p3);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyLocker(Locker* p0);
        /// <summary>
        /// DynamicStringAssign is overloaded by source type (narrow chars, wide chars, String*,
        /// DynamicString*), and each returns the destination's base or own type.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern String* DynamicStringAssign(DynamicString* p0, sbyte* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern String* DynamicStringAssign(DynamicString* p0, char* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern String* DynamicStringAssign(DynamicString* p0, String* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DynamicString* DynamicStringAssign(DynamicString* p0, DynamicString* p1);
        /// <summary>
        /// Queries on a native String. StringGetBuffer with 0 is what ConvertAssemblyId uses to
        /// read a name as narrow characters.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool StringIsEmpty(String* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool StringEquals(String* p0, sbyte* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern sbyte* StringGetBuffer(String* p0, int p1);
        /// <summary>
        /// ConstructDynamicString overloads build in place from nothing, a String*, narrow chars
        /// with a flag, or wide chars; DestroyDynamicString releases any of them.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DynamicString* ConstructDynamicString(DynamicString* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DynamicString* ConstructDynamicString(DynamicString* p0, String* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DynamicString* ConstructDynamicString(DynamicString* p0, sbyte* p1, [MarshalAs(UnmanagedType.U1)] bool p2);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DynamicString* ConstructDynamicString(DynamicString* p0, char* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyDynamicString(DynamicString* p0);
        /// <summary>
        /// ConstructStringVector builds in place and DestroyStringVector releases;
        /// ParameterSetEnumValues takes one as its name list.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern StringVector* ConstructStringVector(StringVector* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyStringVector(StringVector* p0);
        /// <summary>
        /// ConstructTestStandNumber is overloaded for double, long and ulong;
        /// ConstructTestStandNumberFromValue picks among them by TSDotNetTypes.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestStandNumber* ConstructTestStandNumber(TestStandNumber* p0, double p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestStandNumber* ConstructTestStandNumber(TestStandNumber* p0, long p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestStandNumber* ConstructTestStandNumber(TestStandNumber* p0, ulong p1);
        /// <summary>
        /// The bool argument of the ToInt64 and ToUInt64 conversions is passed through unchanged.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern long TestStandNumberToInt64(TestStandNumber* p0, [MarshalAs(UnmanagedType.U1)] bool p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ulong TestStandNumberToUInt64(TestStandNumber* p0, [MarshalAs(UnmanagedType.U1)] bool p1);
        /// <summary>
        /// Checks a number against one of the PropertyRepresentations values; the Get variant below
        /// returns the representation the number holds.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool TestStandNumberFitsRepresentation(TestStandNumber* p0, ExternalNames.PropertyRepresentations p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ExternalNames.PropertyRepresentations TestStandNumberGetRepresentation(TestStandNumber* p0);
        /// <summary>
        /// The As* externs view a TestObject through an array-specific pointer type; each returns
        /// the pointer type its name carries.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern NumArrayObj* AsNumArray(TestObject* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern RefArrayObj* AsRefArray(TestObject* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern BoolArrayObj* AsBoolArray(TestObject* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern StrArrayObj* AsStrArray(TestObject* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ArrayObj* AsArray(TestObject* p0);
        /// <summary>
        /// Cdecl, unlike the ThisCall imports around it, so the TestObject is an ordinary argument.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObject* ResolveTestObject(TestObject* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void TestObjectSetString(TestObject* p0, String* p1);
        /// <summary>
        /// CopyPathEntry calls this for the Path member that sits 4 bytes into a path entry.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern Path* CopyPath(Path* p0, Path* p1);
        /// <summary>
        /// Combines two TestObject.Options values into one.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObject.Options CombineOptions(TestObject.Options p0, TestObject.Options p1);
        /// <summary>
        /// Builds ParseOptions in place from a localization option, a ParseState and four flags.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ParseOptions* ConstructParseOptions(ParseOptions* p0, kDecimalPointLocalizationOptions p1, [MarshalAs(UnmanagedType.U1)] bool p2, ParseState p3, [MarshalAs(UnmanagedType.U1)] bool p4, [MarshalAs(UnmanagedType.U1)] bool p5, [MarshalAs(UnmanagedType.U1)] bool p6);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsScalarType([MarshalAs(UnmanagedType.U1)] bool p0, TSDotNetTypes p1);
        /// <summary>
        /// DestroyAssemblyId pairs with ConstructAssemblyId further down; CopyAssemblyId copies
        /// between two ids.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyAssemblyId(DotNetAssemblyId* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DotNetAssemblyId* CopyAssemblyId(DotNetAssemblyId* p0, DotNetAssemblyId* p1);
        /// <summary>
        /// Sets a string on a DotNetParameter; the parameter is passed first as in every ThisCall
        /// import.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ParameterSetString(DotNetParameter* p0, String* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DotNetCall* ModuleGetCall(DotNetModule* p0, int p1);
        /// <summary>
        /// ArrayIndex externs: construct, then set dimensions, then step with ArrayIndexNext until
        /// ArrayIndexIsDone, and destroy at the end. ArrayIndexAt and ArrayIndexGetData give int
        /// pointers into the current index.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ArrayIndex* ConstructArrayIndex(ArrayIndex* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyArrayIndex(ArrayIndex* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ArrayIndexNext(ArrayIndex* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int ArrayIndexGetDimensionCount(ArrayIndex* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool ArrayIndexIsDone(ArrayIndex* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int* ArrayIndexAt(ArrayIndex* p0, int p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int* ArrayIndexGetData(ArrayIndex* p0);
        /// <summary>
        /// Returns the raw data pointer held by an ArrayDataPointer, which DestroyArrayDataPointer
        /// releases.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void* GetArrayData(ArrayDataPointer* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DotNetParameter* CallGetReturnParameter(DotNetCall* p0);
        /// <summary>
        /// ContextHolder externs: construct from a SequenceContext, copy, get the context back,
        /// destroy.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern SequenceContext* ContextHolderGet(ContextHolder* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyContextHolder(ContextHolder* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ContextHolder* CopyContextHolder(ContextHolder* p0, ContextHolder* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ContextHolder* ConstructContextHolder(ContextHolder* p0, SequenceContext* p1);
        /// <summary>
        /// ObjectArrayHolder externs follow the same construct, get, destroy shape for a
        /// TestObjectArrayObj.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObjectArrayObj* ObjectArrayHolderGet(ObjectArrayHolder* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyObjectArrayHolder(ObjectArrayHolder* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ObjectArrayHolder* ConstructObjectArrayHolder(ObjectArrayHolder* p0, TestObjectArrayObj* p1);
        /// <summary>
        /// NumberVector lifetime pair; NumberVectorClear, Reserve and PushBack further down work on
        /// a constructed vector.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyNumberVector(std.NumberVector* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern std.NumberVector* ConstructNumberVector(std.NumberVector* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern vm* GetHolderTarget(vo* p0);
        /// <summary>
        /// TestObjectRef externs: construct, assign from another ref or a raw object, get, detach,
        /// take the address, reset, compare, destroy.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool TestObjectRefEquals(TestObjectRef* p0, TestObject* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObjectRef* TestObjectRefAssign(TestObjectRef* p0, TestObjectRef* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObjectRef* TestObjectRefAssign(TestObjectRef* p0, TestObject* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObject** TestObjectRefAddress(TestObjectRef* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObject* TestObjectRefGet(TestObjectRef* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObject* TestObjectRefDetach(TestObjectRef* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyTestObjectRef(TestObjectRef* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void TestObjectRefReset(TestObjectRef* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObjectRef* ConstructTestObjectRef(TestObjectRef* p0, TestObjectRef* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObjectRef* ConstructTestObjectRef(TestObjectRef* p0);
        /// <summary>
        /// TestObjectHolder externs mirror the TestObjectRef set, with construct from an object or
        /// another holder and assign from a raw object.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObject* TestObjectHolderGet(TestObjectHolder* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObject* TestObjectHolderDetach(TestObjectHolder* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyTestObjectHolder(TestObjectHolder* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObjectHolder* ConstructTestObjectHolder(TestObjectHolder* p0, TestObject* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObjectHolder* ConstructTestObjectHolder(TestObjectHolder* p0, TestObjectHolder* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObjectHolder* TestObjectHolderAssign(TestObjectHolder* p0, TestObject* p1);
        /// <summary>
        /// IntVector access by uint index and size; ParameterSetDimensions takes an IntVector.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int* IntVectorAt(std.IntVector* p0, uint p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern uint IntVectorSize(std.IntVector* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyIntVector(std.IntVector* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern std.IntVector* ConstructIntVector(std.IntVector* p0);
        /// <summary>
        /// StringList push and indexed access with DynamicString elements; StrArrayGetStrings and
        /// StrArraySetStrings fill from and write back to a string array.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void StringListPushBack(std.StringList* p0, DynamicString* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DynamicString* StringListAt(std.StringList* p0, uint p1);
        /// <summary>
        /// More ConstructTraceCategory overloads, one per pointer type, each taking a narrow
        /// character string.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.ahp* ConstructTraceCategory(ATL.ahp* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.ahr* ConstructTraceCategory(ATL.ahr* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.aht* ConstructTraceCategory(ATL.aht* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.ahv* ConstructTraceCategory(ATL.ahv* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.ahx* ConstructTraceCategory(ATL.ahx* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.ahz* ConstructTraceCategory(ATL.ahz* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.aib* ConstructTraceCategory(ATL.aib* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.aid* ConstructTraceCategory(ATL.aid* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.aif* ConstructTraceCategory(ATL.aif* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.aih* ConstructTraceCategory(ATL.aih* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.aij* ConstructTraceCategory(ATL.aij* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.ail* ConstructTraceCategory(ATL.ail* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.ain* ConstructTraceCategory(ATL.ain* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.aip* ConstructTraceCategory(ATL.aip* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.air* ConstructTraceCategory(ATL.air* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.ait* ConstructTraceCategory(ATL.ait* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.aiv* ConstructTraceCategory(ATL.aiv* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.aix* ConstructTraceCategory(ATL.aix* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.aiz* ConstructTraceCategory(ATL.aiz* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.ajb* ConstructTraceCategory(ATL.ajb* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.ajd* ConstructTraceCategory(ATL.ajd* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.ajf* ConstructTraceCategory(ATL.ajf* p0, sbyte* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ATL.ajh* ConstructTraceCategory(ATL.ajh* p0, sbyte* p1);
        /// <summary>
        /// Destroy and copy for two further std layouts, overloaded by pointer type.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyStdObject(std.alc* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern std.alc* CopyStdObject(std.alc* p0, std.alc* p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyStdObject(std.alb* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern std.alb* CopyStdObject(std.alb* p0, std.alb* p1);
        /// <summary>
        /// StdCall conversion between two buffers, each followed by an int argument, plus a final
        /// int.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ConvertArrayType(void* p0, int p1, void* p2, int p3, int p4);
        /// <summary>
        /// Runs a call against a SequenceContext and a TestObject.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void CallProcess(DotNetCall* p0, SequenceContext* p1, TestObject* p2);
        /// <summary>
        /// Debug manager bracket: DebugManagerEnter and DebugManagerLeave take the same
        /// DebugManagerBase pointer, and DebugManagerIsDebugging queries it.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool DebugManagerIsDebugging(DebugManagerBase* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DebugManagerEnter(DebugManagerBase* p0);
        /// <summary>
        /// OptimizedDotNetCallInfo externs: construct from a call and context, initialise, reset,
        /// release, destroy.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyOptimizedCallInfo(DotNetCall.OptimizedDotNetCallInfo* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ReleaseOptimizedCallInfo(DotNetCall.OptimizedDotNetCallInfo* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DebugManagerLeave(DebugManagerBase* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void InitializeOptimizedCallInfo(DotNetCall.OptimizedDotNetCallInfo* p0, DotNetCall* p1, SequenceContext* p2, [MarshalAs(UnmanagedType.U1)] bool p3, int p4, DotNetAssemblyId* p5, [MarshalAs(UnmanagedType.U1)] bool p6, DynamicString** p7);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ResetOptimizedCallInfo(DotNetCall.OptimizedDotNetCallInfo* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DotNetCall.OptimizedDotNetCallInfo* ConstructOptimizedCallInfo(DotNetCall.OptimizedDotNetCallInfo* p0, DotNetCall* p1, SequenceContext* p2, [MarshalAs(UnmanagedType.U1)] bool p3, [MarshalAs(UnmanagedType.U1)] bool p4, [MarshalAs(UnmanagedType.U1)] bool p5, TS.DotNetArguments* p6);
        /// <summary>
        /// Cdecl conversion from an IDispatch to a TestObject with three flags.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObject* DispatchToTestObject(IDispatch* p0, [MarshalAs(UnmanagedType.U1)] bool p1, [MarshalAs(UnmanagedType.U1)] bool p2, [MarshalAs(UnmanagedType.U1)] bool p3);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void StrArrayGetStrings(StrArrayObj* p0, std.StringList* p1);
        /// <summary>
        /// ParameterGetObject fills the caller's TestObjectHolder, given as p1, and returns a
        /// pointer of that type.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObjectHolder* ParameterGetObject(DotNetParameter* p0, TestObjectHolder* p1, ExternalNames.PropertyRepresentations p2);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool ParameterIsArray(DotNetParameter* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool ParameterIsByRef(DotNetParameter* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ParameterEvaluate(DotNetParameter* p0, ObjectArrayHolder* p1, SequenceContext* p2, TestObject* p3, [MarshalAs(UnmanagedType.U1)] bool p4);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void StrArraySetStrings(StrArrayObj* p0, std.StringList* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ArrayObj* ParameterGetArray(DotNetParameter* p0);
        /// <summary>
        /// Out-parameter query: two bool pointers, a TSDotNetTypes pointer and a uint pointer
        /// receive the results for the parameter.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ParameterGetTypeInfo(DotNetParameter* p0, bool* p1, bool* p2, TSDotNetTypes* p3, TestObject* p4, uint* p5);
        /// <summary>
        /// Search in a native String with two narrow strings, flags and two int bounds; returns an
        /// int.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int StringFind(String* p0, sbyte* p1, sbyte* p2, [MarshalAs(UnmanagedType.U1)] bool p3, int p4, int p5, [MarshalAs(UnmanagedType.U1)] bool p6);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool EnumIsFlags(EnumObj* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void TestStandNumberParse(TestStandNumber* p0, String* p1, kDecimalPointLocalizationOptions p2, String* p3, [MarshalAs(UnmanagedType.U1)] bool p4, [MarshalAs(UnmanagedType.U1)] bool p5);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObjectHolder* ParameterResolveObject(DotNetParameter* p0, TestObjectHolder* p1, SequenceContext* p2, TS.PropertyObject* p3, DynamicString* p4);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool MatchTestObjectType(TestObject* p0, String* p1, String* p2, String* p3);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool CheckTestObject(TestObject* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ArrayIndexSetDimensions(ArrayIndex* p0, int p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool ParameterIsOptional(DotNetParameter* p0);
        /// <summary>
        /// ConvertToTSMemberType and ConvertToModuleMemberType convert between the two member-type
        /// enums in opposite directions.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TSDotNetMemberTypes ConvertToTSMemberType(DotNetModuleMemberTypes p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void CallSetMemberName(DotNetCall* p0, String* p1, [MarshalAs(UnmanagedType.U1)] bool p2);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void CallSetClassName(DotNetCall* p0, String* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DotNetParameter* ParameterGetElement(DotNetParameter* p0, int p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int ParameterGetElementCount(DotNetParameter* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ParameterSetTypeName(DotNetParameter* p0, String* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyString(String* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ParameterSetEnumValues(DotNetParameter* p0, StringVector* p1, std.NumberVector* p2, TSDotNetTypes p3);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ParameterSetDimensions(DotNetParameter* p0, std.IntVector* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern uint ParameterGetFlags(DotNetParameter* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void CallSetMember(DotNetCall* p0, String* p1, String* p2);
        /// <summary>
        /// CallGetParameter and CallGetParameterCount take the same bool, so an index taken from
        /// the count should be used with the same flag value.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DotNetParameter* CallGetParameter(DotNetCall* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int CallGetParameterCount(DotNetCall* p0, [MarshalAs(UnmanagedType.U1)] bool p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DotNetModuleMemberTypes ConvertToModuleMemberType(TSDotNetMemberTypes p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void CallSetConstructorName(DotNetCall* p0, String* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void CallSetSignature(DotNetCall* p0, String* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern IUnknownPtr* ModuleGetObject(DotNetModule* p0, IUnknownPtr* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool CallIsStatic(DotNetCall* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DotNetModuleMemberTypes CallGetMemberType(DotNetCall* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ModuleSetObject(DotNetModule* p0, IUnknown* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern ContextHolder* ModuleGetContext(DotNetModule* p0, ContextHolder* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool ModuleIsLoaded(DotNetModule* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int ModuleGetCallCount(DotNetModule* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ModuleSetAssemblyPath(DotNetModule* p0, String* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DotNetAssemblyId* ModuleGetAssemblyId(DotNetModule* p0, DotNetAssemblyId* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsEngineAvailable();
        /// <summary>
        /// Cdecl lookup returning an IUnknownPtr filled for a uint id and a flag.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern IUnknownPtr* GetObjectHolder(IUnknownPtr* p0, uint p1, [MarshalAs(UnmanagedType.U1)] bool p2);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool QueryObjectId(IUnknown* p0, uint* p1, [MarshalAs(UnmanagedType.U1)] bool p2, bool* p3);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void TestObjectSetValueString(TestObject* p0, String* p1, String* p2, TestObject.Options p3);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void StringReplace(String* p0, String* p1, int p2);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ParameterSetValueExpression(DotNetParameter* p0, String* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int ParameterGetDimensionSize(DotNetParameter* p0, int p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool ParameterIsIn(DotNetParameter* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool ParameterIsOut(DotNetParameter* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void ParameterSetDefaultValue(DotNetParameter* p0, String* p1, [MarshalAs(UnmanagedType.U1)] bool p2);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TSDotNetTypes ParameterGetType(DotNetParameter* p0);
        /// <summary>
        /// Formats a uint into the given DynamicString using a representation and a flag, returning
        /// that string.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DynamicString* FormatNumberString(DynamicString* p0, uint p1, ExternalNames.PropertyRepresentations p2, [MarshalAs(UnmanagedType.U1)] bool p3);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyArrayDataPointer(ArrayDataPointer* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DotNetCall* ModuleGetCallAt(DotNetModule* p0, int p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void TestStandNumberFromString(TestStandNumber* p0, String* p1, ulong p2);
        /// <summary>
        /// Assertion and exception raisers share one signature shape: message, narrow string,
        /// TEError, flag, then source-position style strings and ints.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void RaiseTEAssertion(sbyte* p0, sbyte* p1, TEError p2, [MarshalAs(UnmanagedType.U1)] bool p3, sbyte* p4, int p5, sbyte* p6, sbyte* p7, int p8, sbyte* p9, sbyte* p10);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern String* ResourceStringGet(RString* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern TestObjectRef* TestObjectGetProperty(TestObject* p0, TestObjectRef* p1, String* p2, TestObject.Options p3);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool TestStandNumberEquals(TestStandNumber* p0, TestStandNumber* p1, [MarshalAs(UnmanagedType.U1)] bool p2);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern uint _ConvertDoubleToIntHelper(double p0);
        /// <summary>
        /// RaiseTEException is overloaded on the message type: String* here, narrow chars further
        /// down.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void RaiseTEException(String* p0, sbyte* p1, TEError p2, [MarshalAs(UnmanagedType.U1)] bool p3, sbyte* p4, int p5, sbyte* p6, sbyte* p7, int p8, sbyte* p9, sbyte* p10);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyResourceString(RString* p0);
        /// <summary>
        /// Resource strings: construct from three narrow strings and a bool out pointer, read via
        /// ResourceStringGet or ResourceStringGetBuffer, destroy with DestroyResourceString.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern RString* ConstructResourceString(RString* p0, sbyte* p1, sbyte* p2, sbyte* p3, bool* p4);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern sbyte* ResourceStringGetBuffer(RString* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void RaiseTEException(sbyte* p0, sbyte* p1, TEError p2, [MarshalAs(UnmanagedType.U1)] bool p3, sbyte* p4, int p5, sbyte* p6, sbyte* p7, int p8, sbyte* p9, sbyte* p10);
        /// <summary>
        /// Returns a shared empty DynamicString.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DynamicString* GetEmptyDynamicString();
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void StringReplace(String* p0, int p1, int p2, sbyte* p3);
        /// <summary>
        /// Array delete for native buffers; BstrDataFree frees the narrow slot of a data block with
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DeleteArray(void* p0);
        /// <summary>
        /// DestroyVariant calls this and ignores the returned status.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int VariantClear(tagVARIANT* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int* _errno();
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _invalid_parameter_noinfo();
        /// <summary>
        /// C runtime allocation pair, imported Cdecl.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void free(void* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void* malloc(uint p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void* NewArray(uint p0);
        /// <summary>
        /// Win32 critical-section calls reached through the CriticalSection* wrappers, which
        /// reinterpret an OSCriticalSection in place.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);
        /// <summary>
        /// ConstructAssemblyId has a default form and a form from a String* with two flags;
        /// DestroyAssemblyId releases either.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DotNetAssemblyId* ConstructAssemblyId(DotNetAssemblyId* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern DotNetAssemblyId* ConstructAssemblyId(DotNetAssemblyId* p0, String* p1, [MarshalAs(UnmanagedType.U1)] bool p2, [MarshalAs(UnmanagedType.U1)] bool p3);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool AssemblyIdIsGlobal(DotNetAssemblyId* p0);
        /// <summary>
        /// ConvertAssemblyId reads the name through AssemblyIdGetName and the global flag through
        /// AssemblyIdIsGlobal.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern String* AssemblyIdGetName(DotNetAssemblyId* p0);
        /// <summary>
        /// NumberVector operations on a vector made by ConstructNumberVector.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void NumberVectorClear(std.NumberVector* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void NumberVectorReserve(std.NumberVector* p0, uint p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void NumberVectorPushBack(std.NumberVector* p0, TestStandNumber* p1);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DestroyStringList(std.StringList* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void StringListAppend(std.StringList* p0, DynamicString* p1);
        /// <summary>
        /// SAFEARRAY lock and unlock are balanced calls, each returning an HRESULT.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int SafeArrayUnlock(tagSAFEARRAY* p0);
        /// <summary>
        /// Allocates a BSTR from a wide string.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern char* SysAllocString(char* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int SafeArrayLock(tagSAFEARRAY* p0);
        /// <summary>
        /// Creates a one-dimensional SAFEARRAY from a variant type, a lower bound and an element
        /// count.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern tagSAFEARRAY* SafeArrayCreateVector(ushort p0, int p1, uint p2);
        /// <summary>
        /// ConstructVariant runs this before VariantCopy, because VariantCopy clears its
        /// destination first and needs it to hold a valid variant.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void VariantInit(tagVARIANT* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void* LocalFree(void* p0);
        /// <summary>
        /// BstrDataConstruct passes this byte length to SysAllocStringByteLen, so the copy keeps
        /// the source's exact byte count, embedded zero characters included.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern uint SysStringByteLen(char* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern char* SysAllocStringByteLen(sbyte* p0, uint p1);
        /// <summary>
        /// Returns an HRESULT; both ConstructVariant copy paths raise any negative value.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);
        /// <summary>
        /// Unsized delete; ConstructBstr's finally block uses it to free the data block when
        /// construction did not complete.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void delete(void* p0);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _com_issue_errorex(int p0, IUnknown* p1, _GUID* p2);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void DeleteArray(void* p0, uint p1);
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void* _getFiberPtrId();
        /// <summary>
        /// UninitializeDefaultDomain calls this only when native start-up had completed.
        /// </summary>
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _cexit();
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void Sleep(uint p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void abort();
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void __security_init_cookie();
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);
        [DllImport("TestStandEngine", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void terminate();
        #pragma warning restore 0169
        #endregion
        #region Method definitions
        /// <summary>
        /// Encoded end of the app-domain exit list; it stays equal to the begin pointer until a
        /// callback is added.
        /// </summary>
        [FixedAddressValueType]
        internal static delegate*<void>* __onexitend_app_domain;
        /// <summary>
        /// Raw GCHandle value of the global lock object; GetLockHandle turns it back into a
        /// GCHandle, and null means no lock exists.
        /// </summary>
        [FixedAddressValueType]
        internal static void* LockHandle;
        /// <summary>
        /// Number of AddLockRef calls not yet matched by RemoveLockRef; the lock handle is freed
        /// when it falls to zero.
        /// </summary>
        [FixedAddressValueType]
        internal static int LockRefCount;
        /// <summary>
        /// Capacity of the app-domain exit list in 4-byte entries; _initatexit_app_domain starts it
        /// at 32.
        /// </summary>
        [FixedAddressValueType]
        internal static uint __exit_list_size_app_domain;
        /// <summary>
        /// Encoded start of the app-domain exit list, allocated with AllocHGlobal.
        /// </summary>
        [FixedAddressValueType]
        internal static delegate*<void>* __onexitbegin_app_domain;
        /// <summary>
        /// The holder's first 32-bit word is its interface pointer; any nonzero value counts as
        /// held, and an empty holder gives false without raising anything.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool ManagedObjectPtrIsValid(IManagedObjectPtr* e)
        {
            return *(int*)e != 0;
        }
        /// <summary>
        /// Unlike ManagedObjectPtrIsValid, an empty holder is reported through _com_issue_error
        /// with a fixed negative HRESULT before the word is cast to the interface type.
        /// </summary>
        internal static IManagedObject* ManagedObjectPtrGet(IManagedObjectPtr* e)
        {
            uint p = (uint)(*(int*)e);
            if (p == 0U)
            {
                _com_issue_error(-2147467261);
            }
            return ((IManagedObject*)p);
        }
        /// <summary>
        /// The interface pointer is the holder's first word, so the holder's own address is also
        /// the address of that pointer; the cast lets it be passed where a pointer to the interface
        /// pointer is expected.
        /// </summary>
        internal static ITSDotNetAppDomainHolder** AppDomainHolderPtrAddress(ITSDotNetAppDomainHolderPtr* e)
        {
            return ((ITSDotNetAppDomainHolder**)e);
        }
        /// <summary>
        /// Same check-then-cast pattern as ManagedObjectPtrGet, for the app-domain holder
        /// interface.
        /// </summary>
        internal static ITSDotNetAppDomainHolder* AppDomainHolderPtrGet(ITSDotNetAppDomainHolderPtr* e)
        {
            uint p = (uint)(*(int*)e);
            if (p == 0U)
            {
                _com_issue_error(-2147467261);
            }
            return ((ITSDotNetAppDomainHolder*)p);
        }
        /// <summary>
        /// Empties the holder by zeroing its pointer word, without releasing anything already
        /// there, and returns it for chaining.
        /// </summary>
        internal static IUnknownPtr* UnknownPtrInit(IUnknownPtr* e)
        {
            *(int*)e = 0;
            return e;
        }
        /// <summary>
        /// Casts the argument to narrow string storage and frees it; the three narrow variants
        /// differ only in the declared pointer type they accept.
        /// </summary>
        internal static void DestroyNarrowString1(std.gl* e)
        {
            DestroyStringStorage(((std.NarrowString._Bxty*)e));
        }
        /// <summary>
        /// Wide counterpart: casts to wide string storage and frees it through
        /// DestroyWideStringStorage.
        /// </summary>
        internal static void DestroyWideString1(std.gm* e)
        {
            DestroyWideStringStorage(((std.WideString._Bxty*)e));
        }
        /// <summary>
        /// Same body as DestroyNarrowString1 for another declared pointer type.
        /// </summary>
        internal static void DestroyNarrowString2(std.gp* e)
        {
            DestroyStringStorage(((std.NarrowString._Bxty*)e));
        }
        /// <summary>
        /// Same body as DestroyWideString1 for another declared pointer type.
        /// </summary>
        internal static void DestroyWideString2(std.gq* e)
        {
            DestroyWideStringStorage(((std.WideString._Bxty*)e));
        }
        /// <summary>
        /// Same freeing path for a full NarrowString, whose storage is reached through a cast at
        /// offset zero.
        /// </summary>
        internal static void DestroyNarrowString3(std.NarrowString* e)
        {
            DestroyStringStorage(((std.NarrowString._Bxty*)e));
        }
        /// <summary>
        /// Same freeing path for a full WideString.
        /// </summary>
        internal static void DestroyWideString3(std.WideString* e)
        {
            DestroyWideStringStorage(((std.WideString._Bxty*)e));
        }
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool UnknownPtrNotEqualsNull(IUnknownPtr* e, int @null)
        {
            if (@null != 0)
            {
                _com_issue_error(-2147467261);
            }
            return *(int*)e != 0;
        }
        /// <summary>
        /// Check-then-cast for IUnknown: a zero word is reported through _com_issue_error with a
        /// fixed HRESULT.
        /// </summary>
        internal static IUnknown* UnknownPtrGet(IUnknownPtr* e)
        {
            uint p = (uint)(*(int*)e);
            if (p == 0U)
            {
                _com_issue_error(-2147467261);
            }
            return (IUnknown*)p;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool UnknownPtrEqualsNull(IUnknownPtr* e, int @null)
        {
            if (@null != 0)
            {
                _com_issue_error(-2147467261);
            }
            return *(int*)e == 0;
        }
        /// <summary>
        /// Placement form: nothing is allocated and _Size is ignored; it returns _Where so that
        /// construction happens in memory the caller already owns.
        /// </summary>
        internal static void* @new(uint _Size, void* _Where)
        {
            return _Where;
        }
        /// <summary>
        /// Decides from isArray alone; tsDotNetType takes no part in the result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsNonArrayType([MarshalAs(UnmanagedType.U1)] bool isArray, DotNetAdapterManagedSupport.TSDotNetTypes tsDotNetType)
        {
            return !isArray;
        }
        /// <summary>
        /// Int64 gives long[], UInt64 gives ulong[], and every other type falls through to
        /// double[]. Example: (UInt64, 3) gives a ulong[3] of zeros. A negative size makes the
        /// array allocation throw OverflowException.
        /// </summary>
        internal static System.Array CreateNumericArray(DotNetAdapterManagedSupport.TSDotNetTypes type, int size)
        {
            switch (type)
            {
                case DotNetAdapterManagedSupport.TSDotNetTypes.Int64:
                    return new long[size];
                case DotNetAdapterManagedSupport.TSDotNetTypes.UInt64:
                    return new ulong[size];
            }
            return new double[size];
        }
        internal static object ConvertEnumValue(DotNetAdapterManagedSupport.TSDotNetTypes type, object enumValue)
        {
            switch (type)
            {
                case DotNetAdapterManagedSupport.TSDotNetTypes.Int64:
                    return Convert.ToInt64(enumValue);
                case DotNetAdapterManagedSupport.TSDotNetTypes.UInt64:
                    return Convert.ToUInt64(enumValue);
            }
            return Convert.ToDouble(enumValue);
        }
        /// <summary>
        /// Reflection writes nested types with '+'; replacing every '+' gives dotted names.
        /// Example: "Outer+Inner" becomes "Outer.Inner".
        /// </summary>
        internal static string GetTypeDisplayName(Type declaringType)
        {
            return declaringType.FullName.Replace("+", ".");
        }
        /// <summary>
        /// Builds the parenthesised, comma-separated list of parameter type names, with no spaces.
        /// Example: (int, ref string, double[,]) gives
        /// "(System.Int32,System.String@,System.Double[0:,0:])".
        /// </summary>
        internal static string BuildParameterSignature(ParameterInfo[] parameters)
        {
            StringBuilder signature = new StringBuilder();
            // An empty parameter list returns "", not "()".
            if (parameters.Length > 0)
            {
                signature.Append("(");
                for (int index = 0; index < parameters.Length; index++)
                {
                    Type parameterType = parameters[index].ParameterType;
                    string typeName = GetTypeDisplayName(parameterType);
                    // By-reference types end in '&' in reflection names; that last character
                    // becomes '@'. Example: "System.String&" becomes "System.String@".
                    if (typeName.EndsWith("&", StringComparison.Ordinal))
                    {
                        typeName = string.Concat(typeName.Substring(0, typeName.Length - 1), "@");
                    }
                    // For a by-ref parameter the rank check looks through to the referenced type,
                    // so ref double[,] is also rewritten and ends as "System.Double[0:,0:]@".
                    Type arrayType = parameterType.IsByRef ? parameterType.GetElementType() : parameterType;
                    // Only arrays with two or more dimensions are rewritten; "System.Double[]"
                    // stays as it is.
                    if (arrayType.IsArray && arrayType.GetArrayRank() > 1)
                    {
                        // Every ',' and ']' in the name gets "0:" in front. Example: "[,]" becomes
                        // "[0:,0:]", and "[,,]" becomes "[0:,0:,0:]".
                        typeName = typeName.Replace(",", "0:,").Replace("]", "0:]");
                    }
                    signature.Append(typeName);
                    // A separator is written between entries only, so the last type is followed
                    // directly by ')'.
                    if (index != parameters.Length - 1)
                    {
                        signature.Append(",");
                    }
                }
                signature.Append(")");
            }
            return signature.ToString();
        }
        /// <summary>
        /// Finds the first entry that compares equal to the search key and reports whether more
        /// than one entry does. The list must already be sorted with MemberNameComparer, because
        /// BinarySearch requires this and otherwise returns unreliable indexes.
        /// </summary>
        internal static TSMemberInfo FindMemberByName(List<TSMemberInfo> memberListSortedByMemberName, string memberName, ref bool ambiguousMatchDueToOverloads)
        {
            TSMemberInfo found = null;
            ambiguousMatchDueToOverloads = false;
            TSMemberInfo searchKey = new TSMemberInfo();
            // The name suffix chooses the member kind. Example: "Count - Get" searches for name
            // "Count" as GetProperty, "Count - Set" as SetProperty, and plain "Count" as Method.
            if (memberName.EndsWith(" - Get", StringComparison.Ordinal))
            {
                searchKey.mName = memberName.Substring(0, memberName.Length - " - Get".Length);
                searchKey.mMemberType = DotNetAdapterManagedSupport.TSDotNetMemberTypes.GetProperty;
            }
            else if (memberName.EndsWith(" - Set", StringComparison.Ordinal))
            {
                searchKey.mName = memberName.Substring(0, memberName.Length - " - Set".Length);
                searchKey.mMemberType = DotNetAdapterManagedSupport.TSDotNetMemberTypes.SetProperty;
            }
            else
            {
                searchKey.mName = memberName;
                searchKey.mMemberType = DotNetAdapterManagedSupport.TSDotNetMemberTypes.Method;
            }
            MemberNameComparer comparer = new MemberNameComparer();
            // BinarySearch returns some matching index, not necessarily the first, and a negative
            // value when there is no match; in that case found stays null and the flag stays
            // false.
            int index = memberListSortedByMemberName.BinarySearch(searchKey, comparer);
            if (index >= 0)
            {
                found = memberListSortedByMemberName[index];
                // An equal entry just after the hit marks the match as ambiguous.
                if (index < memberListSortedByMemberName.Count - 1 && comparer.Compare(memberListSortedByMemberName[index + 1], found) == 0)
                {
                    ambiguousMatchDueToOverloads = true;
                }
                // Walks back to the earliest equal entry. Example: for [A,B,B,B,C] with a hit at
                // 2, index 3 sets the flag, the loop moves found to index 1, and it stops at A.
                if (index > 0)
                {
                    int previous = index - 1;
                    // Each equal predecessor also sets the flag and becomes the new found entry,
                    // so the result is always the lowest-indexed match.
                    while (comparer.Compare(memberListSortedByMemberName[previous], found) == 0)
                    {
                        ambiguousMatchDueToOverloads = true;
                        found = memberListSortedByMemberName[previous];
                        previous = previous - 1;
                        // Stops after index 0 has been taken, so previous never reaches -1.
                        // Example: a hit at 1 with an equal entry at 0 takes index 0, previous
                        // becomes -1, and previous + 1 = 0 ends the loop.
                        if (previous + 1 <= 0)
                        {
                            break;
                        }
                    }
                }
            }
            return found;
        }
        /// <summary>
        /// Same rule as IsNonArrayType: only isArray decides.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsNonArrayParameter([MarshalAs(UnmanagedType.U1)] bool isArray, DotNetAdapterManagedSupport.TSDotNetTypes tsDotNetType)
        {
            return !isArray;
        }
        /// <summary>
        /// Runs the destructor, then bit 0 of flags decides whether the block is also freed, with
        /// 24 passed as its size. With flags 0 only the destructor runs, for storage owned
        /// elsewhere. Returns e either way.
        /// </summary>
        internal static void* DeleteThisPtrHolder(UnmanagedDataForThisPtrHolder* e, uint flags)
        {
            DestroyUnmanagedDataForThisPtrHolder(e);
            if ((flags & 1u) != 0u)
            {
                delete(e, 24u);
            }
            return e;
        }
        /// <summary>
        /// A non-negative mExternalAssemblyIdIndex means the struct is defined in another assembly.
        /// Its id comes from the current assembly's external-id list, and forRuntime picks the
        /// runtime manager or the metadata-domain manager to load it. A negative index keeps the
        /// current assembly. Both ref outputs are always written, the struct definition being
        /// looked up by mTypeName.
        /// </summary>
        internal static void GetStructDefInfo(TSAssemblyInfo currentAssemblyInfo, TSDataTypeInfo parameterDataTypeInfo, ref TSAssemblyInfo structAssemblyInfo, ref TSStructDefInfo tsStructDefInfo, [MarshalAs(UnmanagedType.U1)] bool forRuntime)
        {
            int externalIndex = parameterDataTypeInfo.mExternalAssemblyIdIndex;
            if (externalIndex >= 0)
            {
                if (forRuntime)
                {
                    structAssemblyInfo = RuntimeAssemblyInfoManager.GetManager().GetAssemblyInfo(currentAssemblyInfo.GetExternalAssemblyId(externalIndex));
                }
                else
                {
                    structAssemblyInfo = AssemblyInfoManager.GetManager().GetAssemblyInfo_CallFromMetaDataAppDomainOnly(currentAssemblyInfo.GetExternalAssemblyId(externalIndex));
                }
            }
            else
            {
                structAssemblyInfo = currentAssemblyInfo;
            }
            tsStructDefInfo = structAssemblyInfo.GetStructDefInfoByName(parameterDataTypeInfo.mTypeName, true);
        }
        /// <summary>
        /// Same assembly choice as GetStructDefInfo, but the chosen assembly stays local and only
        /// the enum info found by mTypeName is returned.
        /// </summary>
        internal static void GetEnumInfo(TSAssemblyInfo currentAssemblyInfo, TSDataTypeInfo parameterDataTypeInfo, ref TSEnumInfo tsEnumInfo, [MarshalAs(UnmanagedType.U1)] bool forRuntime)
        {
            TSAssemblyInfo enumAssemblyInfo;
            int externalIndex = parameterDataTypeInfo.mExternalAssemblyIdIndex;
            if (externalIndex >= 0)
            {
                if (forRuntime)
                {
                    enumAssemblyInfo = RuntimeAssemblyInfoManager.GetManager().GetAssemblyInfo(currentAssemblyInfo.GetExternalAssemblyId(externalIndex));
                }
                else
                {
                    enumAssemblyInfo = AssemblyInfoManager.GetManager().GetAssemblyInfo_CallFromMetaDataAppDomainOnly(currentAssemblyInfo.GetExternalAssemblyId(externalIndex));
                }
            }
            else
            {
                enumAssemblyInfo = currentAssemblyInfo;
            }
            tsEnumInfo = enumAssemblyInfo.GetEnumInfoByName(parameterDataTypeInfo.mTypeName, true);
        }
        /// <summary>
        /// long maps to Int64, ulong to UInt64, and every other underlying type, such as int, byte
        /// or uint, to Double, in line with CreateNumericArray and ConvertEnumValue.
        /// Enum.GetUnderlyingType throws ArgumentException for a non-enum type.
        /// </summary>
        internal static ExternalNames.PropertyRepresentations GetEnumRepresentation(Type enumType)
        {
            ExternalNames.PropertyRepresentations representation = ExternalNames.PropertyRepresentations.Double;
            Type underlyingType = Enum.GetUnderlyingType(enumType);
            if (underlyingType == typeof(long))
            {
                representation = ExternalNames.PropertyRepresentations.Int64;
            }
            else if (underlyingType == typeof(ulong))
            {
                representation = ExternalNames.PropertyRepresentations.UInt64;
            }
            return representation;
        }
        /// <summary>
        /// Strips array levels down to the innermost element type, writes it back through
        /// dotNetArgType, and converts that type. The incoming type must have an element type,
        /// because GetElementType returns null otherwise. Example: int[][][] leaves int and sets
        /// the jagged flag; int[,] leaves int and does not.
        /// </summary>
        internal static TSDotNetTypes GetArrayElementType(bool* isJaggedArrayParam, ref Type dotNetArgType)
        {
            bool isJagged = false;
            Type elementType = dotNetArgType.GetElementType();
            dotNetArgType = elementType;
            int depth = 1;
            // The loop runs at least once when the element type is itself an array, so depth is
            // then at least 2 and the jagged flag is set. Only a single array level leaves it
            // false.
            if (elementType.IsArray)
            {
                do
                {
                    depth = depth + 1;
                    dotNetArgType = dotNetArgType.GetElementType();
                }
                while (dotNetArgType.IsArray);
                if (depth > 1)
                {
                    isJagged = true;
                }
            }
            *isJaggedArrayParam = isJagged;
            return TSUtilities.ConvertTypeToTestStandType(dotNetArgType);
        }
        /// <summary>
        /// True when the holder's pointer word is nonzero; nothing is raised for an empty holder.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool ObjectHolderPtrIsValid(ITSDotNetObjectHolderPtr* e)
        {
            return *(int*)e != 0;
        }
        /// <summary>
        /// Check-then-cast for the object holder interface; a zero word is reported through
        /// _com_issue_error.
        /// </summary>
        internal static ITSDotNetObjectHolder* ObjectHolderPtrGet(ITSDotNetObjectHolderPtr* e)
        {
            uint p = (uint)(*(int*)e);
            if (p == 0U)
            {
                _com_issue_error(-2147467261);
            }
            return (ITSDotNetObjectHolder*)p;
        }
        /// <summary>
        /// Unchecked read: an empty holder gives null instead of an error.
        /// </summary>
        internal static ITSDotNetObjectHolder* ObjectHolderPtrGetRaw(ITSDotNetObjectHolderPtr* e)
        {
            return (ITSDotNetObjectHolder*)(*(int*)e);
        }
        /// <summary>
        /// Transfers the pointer from cp to e and empties cp, so exactly one holder owns it
        /// afterwards. Whatever e held before is overwritten without release, so e should be empty
        /// on entry.
        /// </summary>
        internal static ITSDotNetObjectHolderPtr* ObjectHolderPtrMove(ITSDotNetObjectHolderPtr* e, ITSDotNetObjectHolderPtr* cp)
        {
            *(int*)e = *(int*)cp;
            *(int*)cp = 0;
            return e;
        }
        /// <summary>
        /// Empties the holder without releasing anything and returns it.
        /// </summary>
        internal static ITSDotNetObjectHolderPtr* ObjectHolderPtrInit(ITSDotNetObjectHolderPtr* e)
        {
            *(int*)e = 0;
            return e;
        }
        /// <summary>
        /// Check-then-cast for a single argument pointer.
        /// </summary>
        internal static TS.DotNetArgument* ArgumentPtrGet(DotNetArgumentPtr* e)
        {
            uint p = (uint)(*(int*)e);
            if (p == 0U)
            {
                _com_issue_error(-2147467261);
            }
            return (TS.DotNetArgument*)p;
        }
        /// <summary>
        /// Hands ownership to the caller: the holder is zeroed, so destroying it later does not
        /// touch the returned argument.
        /// </summary>
        internal static TS.DotNetArgument* ArgumentPtrDetach(DotNetArgumentPtr* e)
        {
            int p = *(int*)e;
            *(int*)e = 0;
            return (TS.DotNetArgument*)p;
        }
        /// <summary>
        /// Unchecked read of the arguments pointer; may return null.
        /// </summary>
        internal static TS.DotNetArguments* ArgumentsPtrGetRaw(DotNetArgumentsPtr* e)
        {
            return (TS.DotNetArguments*)(*(int*)e);
        }
        /// <summary>
        /// Ownership transfer as in ArgumentPtrDetach, for the arguments collection.
        /// </summary>
        internal static TS.DotNetArguments* ArgumentsPtrDetach(DotNetArgumentsPtr* e)
        {
            int p = *(int*)e;
            *(int*)e = 0;
            return (TS.DotNetArguments*)p;
        }
        /// <summary>
        /// Check-then-cast for the module-arguments pointer.
        /// </summary>
        internal static TS.DotNetModuleArguments* ModuleArgumentsPtrGet(DotNetModuleArgumentsPtr* e)
        {
            uint p = (uint)(*(int*)e);
            if (p == 0U)
            {
                _com_issue_error(-2147467261);
            }
            return (TS.DotNetModuleArguments*)p;
        }
        /// <summary>
        /// Unchecked read of the property object pointer; may return null.
        /// </summary>
        internal static TS.PropertyObject* PropertyObjectPtrGetRaw(PropertyObjectPtr* e)
        {
            return (TS.PropertyObject*)(*(int*)e);
        }
        /// <summary>
        /// Moves ownership from cp to e, as in ObjectHolderPtrMove; e's previous pointer is not
        /// released.
        /// </summary>
        internal static PropertyObjectPtr* PropertyObjectPtrMove(PropertyObjectPtr* e, PropertyObjectPtr* cp)
        {
            *(int*)e = *(int*)cp;
            *(int*)cp = 0;
            return e;
        }
        internal static PropertyObjectPtr* PropertyObjectPtrInit(PropertyObjectPtr* e, int @null)
        {
            *(int*)e = 0;
            if (@null != 0)
            {
                _com_issue_error(-2147467261);
            }
            return e;
        }
        /// <summary>
        /// Non-raising validity test, the same as the other *IsValid helpers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool UnknownPtrIsValid(IUnknownPtr* e)
        {
            return *(int*)e != 0;
        }
        /// <summary>
        /// Unchecked read; null when empty.
        /// </summary>
        internal static IUnknown* UnknownPtrGetRaw(IUnknownPtr* e)
        {
            return (IUnknown*)(*(int*)e);
        }
        /// <summary>
        /// Returns the pointer and empties the holder, leaving the release to the caller.
        /// </summary>
        internal static IUnknown* UnknownPtrDetach(IUnknownPtr* e)
        {
            int p = *(int*)e;
            *(int*)e = 0;
            return (IUnknown*)p;
        }
        /// <summary>
        /// Ownership move from cp to e; cp is left empty.
        /// </summary>
        internal static IUnknownPtr* UnknownPtrMove(IUnknownPtr* e, IUnknownPtr* cp)
        {
            *(int*)e = *(int*)cp;
            *(int*)cp = 0;
            return e;
        }
        internal static IUnknownPtr* UnknownPtrInit(IUnknownPtr* e, int @null)
        {
            *(int*)e = 0;
            if (@null != 0)
            {
                _com_issue_error(-2147467261);
            }
            return e;
        }
        /// <summary>
        /// Unchecked read of an IDispatch holder.
        /// </summary>
        internal static IDispatch* DispatchPtrGetRaw(IDispatchPtr* e)
        {
            return (IDispatch*)(*(int*)e);
        }
        /// <summary>
        /// Zeroes an IDispatch holder.
        /// </summary>
        internal static IDispatchPtr* DispatchPtrInit(IDispatchPtr* e)
        {
            *(int*)e = 0;
            return e;
        }
        /// <summary>
        /// Starts empty, then queries p for the interface. A failure HRESULT of -2147467262 is not
        /// raised, so the holder may stay empty and callers should test it. Any other negative
        /// HRESULT is raised.
        /// </summary>
        internal static DotNetModuleArgumentsPtr* ModuleArgumentsPtrConstruct(DotNetModuleArgumentsPtr* e, ExternalNames.DotNetModuleArguments* p)
        {
            *(int*)e = 0;
            int hr = ModuleArgumentsPtrQueryInterface(e, p);
            if (hr < 0 && hr != -2147467262)
            {
                _com_issue_error(hr);
            }
            return e;
        }
        /// <summary>
        /// Same construction rule as ModuleArgumentsPtrConstruct: one specific failure code is
        /// tolerated and every other negative HRESULT is raised.
        /// </summary>
        internal static ITSDotNetObjectHolderPtr* ObjectHolderPtrConstruct(ITSDotNetObjectHolderPtr* e, IUnknown* p)
        {
            *(int*)e = 0;
            int hr = ObjectHolderPtrQueryInterface(e, p);
            if (hr < 0 && hr != -2147467262)
            {
                _com_issue_error(hr);
            }
            return e;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool ObjectHolderPtrNotEqualsNull(ITSDotNetObjectHolderPtr* e, int @null)
        {
            if (@null != 0)
            {
                _com_issue_error(-2147467261);
            }
            return *(int*)e != 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool ObjectHolderPtrEqualsNull(ITSDotNetObjectHolderPtr* e, int @null)
        {
            if (@null != 0)
            {
                _com_issue_error(-2147467261);
            }
            return *(int*)e == 0;
        }
        /// <summary>
        /// The first 32-bit word is copied bitwise; the Path 4 bytes in is copied with CopyPath, so
        /// that member goes through its own copy routine instead of a raw byte copy.
        /// </summary>
        [SpecialName]
        internal static std.PathEntry* CopyPathEntry(std.PathEntry* e, std.PathEntry* source)
        {
            *(int*)e = *(int*)source;
            CopyPath((Path*)((nint)e + 4), (Path*)((nint)source + 4));
            return e;
        }
        /// <summary>
        /// Writes a type tag into the first 16 bits and iSrc at byte offset 8, the value slot of a
        /// VARIANT; the bytes in between are not touched.
        /// </summary>
        internal static _variant_t* ConstructVariant(_variant_t* e, int iSrc)
        {
            *(short*)e = 22;
            *(int*)((nint)e + 8) = iSrc;
            return e;
        }
        /// <summary>
        /// An empty BSTR wrapper is a zero data pointer; BstrFree and DestroyBstr skip it.
        /// </summary>
        internal static _bstr_t* ConstructBstr(_bstr_t* e)
        {
            *(int*)e = 0;
            return e;
        }
        /// <summary>
        /// Clears through VariantClear, which frees what the variant owns; the returned HRESULT is
        /// dropped.
        /// </summary>
        internal static void DestroyVariant(_variant_t* e)
        {
            VariantClear((tagVARIANT*)e);
        }
        /// <summary>
        /// The data block holds the wide BSTR at offset 0 and a narrow buffer at offset 4. Each is
        /// freed only when nonzero and then zeroed, so a second call frees nothing twice. The word
        /// at offset 8 is not touched.
        /// </summary>
        internal static void BstrDataFree(_bstr_t.Data_t* e)
        {
            uint wideString = (uint)(*(int*)e);
            if (wideString != 0u)
            {
                SysFreeString((char*)wideString);
                *(int*)e = 0;
            }
            uint narrowString = (uint)(*(int*)((nint)e + 4));
            if (narrowString != 0u)
            {
                DeleteArray((void*)narrowString);
                *(int*)((nint)e + 4) = 0;
            }
        }
        /// <summary>
        /// Destroying a data block means only freeing its two buffers.
        /// </summary>
        internal static void BstrDataDestroy(_bstr_t.Data_t* e)
        {
            BstrDataFree(e);
        }
        /// <summary>
        /// Frees the buffers, then frees the 12-byte block itself only when bit 0 of flags is set;
        /// returns e either way.
        /// </summary>
        internal static void* BstrDataDelete(_bstr_t.Data_t* e, uint flags)
        {
            BstrDataFree(e);
            if ((flags & 1u) != 0u)
            {
                delete(e, 12u);
            }
            return e;
        }
        /// <summary>
        /// Passes the data block to BstrDataRelease and empties the wrapper, so repeated calls are
        /// harmless.
        /// </summary>
        internal static void BstrFree(_bstr_t* e)
        {
            uint p = (uint)(*(int*)e);
            if (p != 0u)
            {
                BstrDataRelease((_bstr_t.Data_t*)p);
                *(int*)e = 0;
            }
        }
        /// <summary>
        /// Same body as BstrFree, used as the destructor.
        /// </summary>
        internal static void DestroyBstr(_bstr_t* e)
        {
            uint p = (uint)(*(int*)e);
            if (p != 0u)
            {
                BstrDataRelease((_bstr_t.Data_t*)p);
                *(int*)e = 0;
            }
        }
        /// <summary>
        /// Values that are zero or negative as an int pass through unchanged, so 0 stays 0 and
        /// existing HRESULTs are not wrapped again. Positive codes keep their low 16 bits, ORed
        /// with 0x80070000. Example: 5 becomes 0x80070005, which is -2147024891.
        /// </summary>
        internal static int HRESULT_FROM_WIN32(uint x)
        {
            uint e;
            if ((int)x <= 0)
            {
                e = x;
            }
            else
            {
                e = x & 65535u | 2147942400u;
            }
            return (int)e;
        }
        /// <summary>
        /// The OSCriticalSection is used in place as a Win32 critical section. It must be
        /// constructed before any Enter, and destroyed only after the last Leave.
        /// </summary>
        internal static OSCriticalSection* CriticalSectionConstruct(OSCriticalSection* e)
        {
            InitializeCriticalSection((_RTL_CRITICAL_SECTION*)e);
            return e;
        }
        /// <summary>
        /// Must not be called while any thread still holds the section.
        /// </summary>
        internal static void CriticalSectionDestroy(OSCriticalSection* e)
        {
            DeleteCriticalSection((_RTL_CRITICAL_SECTION*)e);
        }
        /// <summary>
        /// Win32 critical sections are re-entrant on the owning thread; each Enter needs a matching
        /// Leave.
        /// </summary>
        internal static void CriticalSectionEnter(OSCriticalSection* e)
        {
            EnterCriticalSection((_RTL_CRITICAL_SECTION*)e);
        }
        /// <summary>
        /// Must be called by the thread that entered.
        /// </summary>
        internal static void CriticalSectionLeave(OSCriticalSection* e)
        {
            LeaveCriticalSection((_RTL_CRITICAL_SECTION*)e);
        }
        /// <summary>
        /// new string(sbyte*) reads up to the terminating zero and copies it, so the returned id
        /// does not depend on the native buffer after this returns.
        /// </summary>
        internal static TSAssemblyId ConvertAssemblyId(DotNetAssemblyId* unmanagedAssemblyId)
        {
            return new TSAssemblyId(new string(StringGetBuffer(AssemblyIdGetName(unmanagedAssemblyId), 0)), AssemblyIdIsGlobal(unmanagedAssemblyId));
        }
        /// <summary>
        /// The casts unbox, so obj must hold exactly the matching boxed type. Example: Int64 with a
        /// boxed long 5 works, but Double with a boxed int throws InvalidCastException. Types other
        /// than Int64 and UInt64 take the double path, as in CreateNumericArray.
        /// </summary>
        internal static TestStandNumber* ConstructTestStandNumberFromValue(TestStandNumber* e, object obj, TSDotNetTypes type)
        {
            switch (type)
            {
                case TSDotNetTypes.Int64:
                    ConstructTestStandNumber(e, (long)obj);
                    return e;
                case TSDotNetTypes.UInt64:
                    ConstructTestStandNumber(e, (ulong)obj);
                    return e;
            }
            ConstructTestStandNumber(e, (double)obj);
            return e;
        }
        /// <summary>
        /// Only negative values are failures; 0 and positive codes such as 1 pass.
        /// </summary>
        internal static void CheckHResult(int hr)
        {
            if (hr < 0)
            {
                _com_issue_error(hr);
            }
        }
        /// <summary>
        /// Allocates a 12-byte data block and constructs it in place, then stores it in the
        /// wrapper. A null allocation leaves data null, so the wrapper is set to zero and a fixed
        /// HRESULT is raised.
        /// </summary>
        internal static _bstr_t* ConstructBstr(_bstr_t* e, char* bstr, [MarshalAs(UnmanagedType.U1)] bool fCopy)
        {
            _bstr_t.Data_t* data;
            _bstr_t.Data_t* memory = (_bstr_t.Data_t*)@new(12u);
            // The flag stays false if BstrDataConstruct throws, so the finally block frees the
            // block then; after a successful construction the block belongs to the wrapper and is
            // kept.
            bool constructed = false;
            try
            {
                if (memory != null)
                {
                    data = BstrDataConstruct(memory, bstr, fCopy);
                }
                else
                {
                    data = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(memory);
                }
            }
            *(int*)e = (int)data;
            // Raised only after the wrapper is written, so it holds zero rather than stale data if
            // the error propagates.
            if (data == null)
            {
                _com_issue_error(-2147024882);
            }
            return e;
        }
        /// <summary>
        /// The narrow slot at offset 4 starts empty and the word at offset 8 starts at 1.
        /// </summary>
        internal static _bstr_t.Data_t* BstrDataConstruct(_bstr_t.Data_t* e, char* bstr, [MarshalAs(UnmanagedType.U1)] bool fCopy)
        {
            *(int*)((nint)e + 4) = 0;
            *(int*)((nint)e + 8) = 1;
            // With fCopy and a non-null bstr, a private copy of the same byte length is made and a
            // failed allocation is raised. Otherwise the caller's pointer is stored as it is, and
            // BstrDataFree will later free it with SysFreeString, so the block then owns that
            // BSTR.
            if (fCopy && bstr != null)
            {
                char* copy = SysAllocStringByteLen((sbyte*)bstr, SysStringByteLen(bstr));
                *(int*)e = (int)copy;
                if (copy != null)
                {
                    return e;
                }
                _com_issue_error(-2147024882);
            }
            *(int*)e = (int)bstr;
            return e;
        }
        /// <summary>
        /// The wide string is the block's first word, so the block address is also the address of
        /// that pointer.
        /// </summary>
        internal static char** BstrDataGetWideString(_bstr_t.Data_t* e)
        {
            return (char**)e;
        }
        /// <summary>
        /// Plain forward to the native allocator.
        /// </summary>
        internal static void* BstrDataNew(uint sz)
        {
            return @new(sz);
        }
        /// <summary>
        /// Deep copy: VariantCopy duplicates what varSrc owns; a negative HRESULT is raised.
        /// </summary>
        [SpecialName]
        internal static _variant_t* ConstructVariant(_variant_t* e, _variant_t* varSrc)
        {
            VariantInit((tagVARIANT*)e);
            int hr = VariantCopy((tagVARIANT*)e, (tagVARIANT*)varSrc);
            if (hr < 0)
            {
                _com_issue_error(hr);
            }
            return e;
        }
        /// <summary>
        /// With fCopy it deep-copies like the constructor above; without it, the variant is moved.
        /// </summary>
        internal static _variant_t* ConstructVariant(_variant_t* e, tagVARIANT* varSrc, [MarshalAs(UnmanagedType.U1)] bool fCopy)
        {
            // When the copy succeeds it returns here; a failing copy is raised.
            if (fCopy)
            {
                VariantInit((tagVARIANT*)e);
                int hr = VariantCopy((tagVARIANT*)e, varSrc);
                if (hr >= 0)
                {
                    return e;
                }
                _com_issue_error(hr);
            }
            // Moves the 16-byte variant bitwise, then zeroes the source's type tag so the source
            // no longer claims the moved resources and clearing it later frees nothing twice.
            memcpy_s(e, 16u, varSrc, 16u);
            *(short*)varSrc = 0;
            return e;
        }
        /// <summary>
        /// Carries both the first failure and the one raised while cleaning up, so the first cause
        /// is kept.
        /// </summary>
        internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
        {
            throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
        }
        /// <summary>
        /// Raises a module load failure carrying only the message.
        /// </summary>
        internal static void ThrowModuleLoadException(string errorMessage)
        {
            throw new ModuleLoadException(errorMessage);
        }
        /// <summary>
        /// Keeps the failing exception as the inner exception of the load failure.
        /// </summary>
        internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
        {
            throw new ModuleLoadException(errorMessage, innerException);
        }
        /// <summary>
        /// InitializeUninitializer uses this to register DomainUnload.
        /// </summary>
        internal static void RegisterModuleUninitializer(EventHandler handler)
        {
            ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
        }
        /// <summary>
        /// Reads the native GUID field by field at its natural widths: a 32-bit value at 0, 16-bit
        /// values at 4 and 6, and single bytes at 8 to 15. The Guid holds the same value with no
        /// byte swapping.
        /// </summary>
        [SecuritySafeCritical]
        internal static Guid FromGUID(_GUID* guid)
        {
            Guid result = new Guid((uint)(*(int*)guid), *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
            return result;
        }
        /// <summary>
        /// Managed code counts as allowed only when the recorded reason is greater than 1.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool __scrt_is_safe_for_managed_code()
        {
            return __scrt_native_dllmain_reason > 1u;
        }
        /// <summary>
        /// Ignores cookie and always returns 0.
        /// </summary>
        [SecuritySafeCritical]
        internal static int DoNothing(void* cookie)
        {
            GC.KeepAlive(int.MaxValue);
            return 0;
        }
        /// <summary>
        /// True when per-process start-up exists but has not run in the default domain, or when
        /// native start-up exists, has not run from the static constructor, and the native state is
        /// still uninitialized.
        /// </summary>
        [SecuritySafeCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsNativeInitializationPending()
        {
            return (DefaultDomainHasPerProcess() && !DefaultDomainInitializedPerProcess) || (DefaultDomainHasNative() && !DefaultDomainInitializedNativeFromCctor && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
        }
        /// <summary>
        /// Reports whether the default domain has been entered.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsDefaultDomainNativeInitialized()
        {
            return DefaultDomainEntered;
        }
        /// <summary>
        /// The Reset* methods each return one start-up field to its initial value: 0, false or
        /// Progress.NotStarted. ResetUninitialized in particular re-arms the guard in DomainUnload.
        /// </summary>
        internal static void ResetInitialized()
        {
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
        internal static void ResetInitializedPerAppDomain()
        {
            InitializedPerAppDomain = Progress.NotStarted;
        }
        internal static void ResetInitializedPerProcess()
        {
            InitializedPerProcess = Progress.NotStarted;
        }
        internal static void ResetInitializedVtables()
        {
            InitializedVtables = Progress.NotStarted;
        }
        internal static void ResetInitializedNative()
        {
            InitializedNative = Progress.NotStarted;
        }
        /// <summary>
        /// The failure message is stored in the GcRoot first, so if InitializeDefaultDomain throws,
        /// InitializeLanguageSupport reports this stage's message. LanguageSupport is used through
        /// its leading GcRoot.
        /// </summary>
        [SecuritySafeCritical]
        internal static void InitializeDefaultAppDomain(LanguageSupport* e)
        {
            GcRootSetString((GcRoot*)e, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
            InitializeDefaultDomain();
        }
        /// <summary>
        /// Same message-first pattern: if registering DomainUnload throws, the error names the
        /// unload-event stage.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static void InitializeUninitializer(LanguageSupport* e)
        {
            GcRootSetString((GcRoot*)e, "The C++ module failed to load during registration for the unload events.\n");
            RegisterModuleUninitializer(new EventHandler(DomainUnload));
        }
        /// <summary>
        /// Runs this domain's exit callbacks.
        /// </summary>
        [SecurityCritical]
        internal static void UninitializeAppDomain()
        {
            _app_exit_callback();
        }
        /// <summary>
        /// Runs process-level exit callbacks and clears the per-process flag. Native runtime exit
        /// and the native state reset happen only when native start-up had completed. The cctor
        /// flag is cleared in every case, and cookie is not used.
        /// </summary>
        [SecurityCritical]
        internal static int UninitializeDefaultDomain(void* cookie)
        {
            _exit_callback();
            DefaultDomainInitializedPerProcess = false;
            if (DefaultDomainInitializedNative)
            {
                _cexit();
                __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
                DefaultDomainInitializedNative = false;
            }
            DefaultDomainInitializedNativeFromCctor = false;
            return 0;
        }
        /// <summary>
        /// Runs at most once per domain, and only after start-up set Initialized. Example: with two
        /// domains the count goes 2 to 1 on the first unload, which runs only app-domain teardown,
        /// and 1 to 0 on the second, which runs both.
        /// </summary>
        [SecurityCritical]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [PrePrepareMethod]
        internal static void DomainUnload(object source, EventArgs arguments)
        {
            if (Initialized != 0 && Interlocked.Exchange(ref Uninitialized, 1) == 0)
            {
                bool lastDomain = Interlocked.Decrement(ref AllDomainsCount) == 0;
                UninitializeAppDomain();
                if (lastDomain)
                {
                    UninitializeDefaultDomain();
                }
            }
        }
        /// <summary>
        /// Undoes the count increment made by InitializeLanguageSupport, in the same order as
        /// DomainUnload. Any exception raised here is rethrown together with innerException, so the
        /// original load failure is not lost.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        internal static void Cleanup(LanguageSupport* e, Exception innerException)
        {
            try
            {
                bool lastDomain = Interlocked.Decrement(ref AllDomainsCount) == 0;
                UninitializeAppDomain();
                if (lastDomain)
                {
                    UninitializeDefaultDomain();
                }
            }
            catch (Exception nestedException)
            {
                ThrowNestedModuleLoadException(innerException, nestedException);
            }
            catch
            {
                ThrowNestedModuleLoadException(innerException, null);
            }
        }
        /// <summary>
        /// Allocates the GC handle behind the object's leading GcRoot; DestroyLanguageSupport frees
        /// it.
        /// </summary>
        [SecurityCritical]
        internal static LanguageSupport* ConstructLanguageSupport(LanguageSupport* e)
        {
            GcRootConstruct((GcRoot*)e);
            return e;
        }
        /// <summary>
        /// Frees the GC handle and zeroes it, so the object must not be used for messages
        /// afterwards.
        /// </summary>
        [SecurityCritical]
        internal static void DestroyLanguageSupport(LanguageSupport* e)
        {
            GcRootFree((GcRoot*)e);
        }
        /// <summary>
        /// Runs start-up and turns any failure into a module load exception that carries the
        /// message of the stage that failed.
        /// </summary>
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static void InitializeLanguageSupport(LanguageSupport* e)
        {
            bool countIncremented = false;
            // The empty try with the increment in its finally block forms a constrained region, so
            // the increment is not cut short by a thread abort and countIncremented matches what
            // happened.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // Default message; later stages overwrite it, so the error text names the last
                // stage that began.
                GcRootSetString((GcRoot*)e, "The C++ module failed to load.\n");
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    Interlocked.Increment(ref AllDomainsCount);
                    countIncremented = true;
                }
                // Runs only after the count has been raised, so any failure from here on must undo
                // it.
                DoInitializeLanguageSupport(e);
            }
            catch (Exception exception)
            {
                // Cleanup runs only when the count was raised, so AllDomainsCount is never
                // decremented for an increment that did not happen.
                if (countIncremented)
                {
                    Cleanup(e, exception);
                }
                // The message is read after Cleanup, so it still names the stage that failed.
                ThrowModuleLoadException(GcRootGetString((GcRoot*)e), exception);
            }
            catch
            {
                // Non-CLS throws reach this handler; they get the same cleanup but no inner
                // exception.
                if (countIncremented)
                {
                    Cleanup(e, null);
                }
                ThrowModuleLoadException(GcRootGetString((GcRoot*)e), null);
            }
        }
        /// <summary>
        /// The root's first word holds a GCHandle value; a zero word, as after GcRootFree, makes
        /// the GCHandle conversion throw InvalidOperationException. A non-string target throws
        /// InvalidCastException.
        /// </summary>
        [SecuritySafeCritical]
        internal static string GcRootGetString(GcRoot* e)
        {
            IntPtr handlePointer = new IntPtr(*(int*)e);
            GCHandle handle = (GCHandle)handlePointer;
            return (string)handle.Target;
        }
        /// <summary>
        /// Changes only the handle's target, so the same root word keeps working for later reads.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static GcRoot* GcRootSetString(GcRoot* e, string t)
        {
            IntPtr handlePointer = new IntPtr(*(int*)e);
            GCHandle handle = (GCHandle)handlePointer;
            handle.Target = t;
            return e;
        }
        /// <summary>
        /// Frees the handle and zeroes the word; later Get or Set calls on this root then fail.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static void GcRootFree(GcRoot* e)
        {
            IntPtr handlePointer = new IntPtr(*(int*)e);
            GCHandle handle = (GCHandle)handlePointer;
            handle.Free();
            *(int*)e = 0;
        }
        /// <summary>
        /// Allocates a normal handle with no target and stores its value in the root's first word.
        /// </summary>
        [SecuritySafeCritical]
        [DebuggerStepThrough]
        internal static GcRoot* GcRootConstruct(GcRoot* e)
        {
            IntPtr handlePointer = (IntPtr)GCHandle.Alloc(null);
            *(int*)e = (int)handlePointer.ToPointer();
            return e;
        }
        /// <summary>
        /// Boxes the GCHandle rebuilt from LockHandle, or returns null when no lock has been
        /// allocated; hence the ValueType return type.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static ValueType GetLockHandle()
        {
            if (LockHandle != null)
            {
                IntPtr handlePointer = new IntPtr(LockHandle);
                return GCHandle.FromIntPtr(handlePointer);
            }
            return null;
        }
        /// <summary>
        /// LockHandle is cleared before AllocateLockHandle stores the handle for the new object.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static void SetLock(object value)
        {
            LockHandle = null;
            AllocateLockHandle(value);
        }
        /// <summary>
        /// The lock counts as initialized whenever GetLockObject returns an object.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsLockInitialized()
        {
            return GetLockObject() != null;
        }
        /// <summary>
        /// The first reference creates the lock object and restarts the count. Example: the first
        /// call ends with LockRefCount 1, the second with 2.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static void AddLockRef()
        {
            if (!IsLockInitialized())
            {
                SetLock(new object());
                LockRefCount = 0;
            }
            LockRefCount = LockRefCount + 1;
        }
        /// <summary>
        /// The handle is freed when the count reaches zero. Example: going from 1 to 0 frees it,
        /// and a later AddLockRef creates a fresh lock.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static void RemoveLockRef()
        {
            LockRefCount = LockRefCount - 1;
            if (LockRefCount == 0)
            {
                FreeLockHandle();
            }
        }
        /// <summary>
        /// Monitor.Enter on a null object throws ArgumentNullException, so the lock must exist;
        /// GlobalLock checks this first.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static void EnterLock()
        {
            Monitor.Enter(GetLockObject());
        }
        /// <summary>
        /// Monitor.Exit throws SynchronizationLockException unless the calling thread holds the
        /// lock.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static void ExitLock()
        {
            Monitor.Exit(GetLockObject());
        }
        /// <summary>
        /// Returns false without blocking when no lock exists; callers such as _atexit_helper then
        /// skip their guarded work.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool GlobalLock()
        {
            bool locked = false;
            if (IsLockInitialized())
            {
                EnterLock();
                locked = true;
            }
            return locked;
        }
        /// <summary>
        /// Must pair with a GlobalLock that returned true on the same thread.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool GlobalUnlock()
        {
            bool unlocked = false;
            if (IsLockInitialized())
            {
                ExitLock();
                unlocked = true;
            }
            return unlocked;
        }
        /// <summary>
        /// Adds one reference and reports whether a lock now exists; each call needs a matching
        /// DeallocateGlobalLock.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool AllocateGlobalLock()
        {
            AddLockRef();
            return IsLockInitialized();
        }
        /// <summary>
        /// Drops one reference; the last one frees the lock handle.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static void DeallocateGlobalLock()
        {
            RemoveLockRef();
        }
        [SecurityCritical]
        internal static unsafe int _atexit_helper(delegate*<void> @func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
        {
            unsafe
            {
                delegate*<void>* end, begin;
                uint listSize, listBytes;
                IntPtr fallbackList;
                uint growCount;
                IntPtr grownList;
                uint growBytes;
                int usedBytes;
                delegate*<void> registered = null;
                // A null callback is refused before the lock is taken.
                if (@func == null)
                {
                    return -1;
                }
             
                // Without a lock nothing is registered and -1 is returned.
                if (GlobalLock())
                {
                    try
                    {
                        // The stored bounds are encoded and must be decoded before they can be
                        // used as addresses.
                        begin = ((delegate*<void>*)DecodePointer(*__ponexitbegin_e));
                        end = ((delegate*<void>*)DecodePointer(*__ponexitend_e));
                        // Bytes in use; each entry is 4 bytes here, so usedBytes >> 2 is the entry
                        // count.
                        usedBytes = (int)((((uint)end)) - ((((uint)begin))));
                        // Grows only when the list is full. Example: with capacity 32 and 32
                        // entries, 31 < 32 triggers growth; with 31 entries, 31 < 31 is false and
                        // the new entry fits.
                        if (((((*__pexit_list_size) - 1)) < (((uint)(usedBytes >> 2)))))
                        {
                            
                            try
                            {
                                // Current capacity in bytes. The list grows by that many bytes,
                                // but by at most 2048.
                                listBytes = (*__pexit_list_size) * 4;
                                if (((listBytes < 2048)))
                                {
                                    growBytes = listBytes;
                                }
                                else
                                {
                                    growBytes = 2048;
                                }
                                IntPtr sz;
                                IntPtr _Ptr;
                                sz = new IntPtr((listBytes + growBytes));
                                _Ptr = new IntPtr(begin);
                                // ReAllocHGlobal may move the block, so both bounds are rebuilt
                                // from the returned address. Example: capacity 32 is 128 bytes and
                                // grows to 256.
                                grownList = Marshal.ReAllocHGlobal(_Ptr, sz);
                                // end keeps its byte offset from begin in the new block.
                                end = (delegate*<void>*)(((uint)grownList.ToPointer()) + usedBytes);
                                begin = ((delegate*<void>*)grownList.ToPointer());
                                // Capacity grows by the smaller of its current size and 512
                                // entries. Example: 32 becomes 64, and 1024 becomes 1536, which
                                // matches 6144 bytes.
                                listSize = (*__pexit_list_size);
                                if (((512 < listSize)))
                                {
                                    growCount = 512;
                                }
                                else
                                {
                                    growCount = listSize;
                                }
                                *__pexit_list_size = listSize + growCount;
                            }
                            catch (OutOfMemoryException)
                            {
                                IntPtr _Ptr;
                                // Fallback after OutOfMemoryException: the list grows by only 16
                                // bytes, 4 entries. Example: capacity 1024 asks for 4112 bytes and
                                // becomes 1028.
                                var sz = new IntPtr((int)(*__pexit_list_size) * 4 + 16);
                                _Ptr = new IntPtr(begin);
                                fallbackList = Marshal.ReAllocHGlobal(_Ptr, sz);
                                // The old bounds are still intact here because the first attempt
                                // threw before reassigning them; end is rebased by its offset from
                                // the old begin.
                                end = ((delegate*<void>*)((((uint)fallbackList.ToPointer()) - ((uint)begin)) + ((uint)end)));
                                begin = ((delegate*<void>*)fallbackList.ToPointer());
                                *__pexit_list_size = *__pexit_list_size + 4;
                            }
                        }
                        *end = @func;
                        // Stores the callback at the first free slot and moves end past it by one
                        // 4-byte entry.
                        end = (delegate*<void>*)(((uint)end) + 4);
                        // Set only once the callback is stored, so it tells the code after the
                        // lock whether registration succeeded.
                        registered = @func;
                        *__ponexitbegin_e = (delegate*<void>*)EncodePointer(begin);
                        *__ponexitend_e = (delegate*<void>*)EncodePointer(end);
                    }
                    catch (OutOfMemoryException)
                    {
                    }
                    finally
                    {
                        // Released on every path, including an allocation failure in the fallback,
                        // which leaves the stored bounds unchanged because they are written only
                        // at the end.
                        GlobalUnlock();
                    }
                    // Success depends on whether the store happened; a caught OutOfMemoryException
                    // leaves it null.
                    if (registered != null)
                    {
                        return 0;
                    }
                }
            }
            // Reached when the lock is missing or when allocation failed inside the lock.
            return (-1);
        }
        /// <summary>
        /// Forwards to the overload that takes a uint count. The int is reinterpreted, so callers
        /// must pass a non-negative count.
        /// </summary>
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SecurityCritical]
        internal static unsafe void __ehvec_dtor(void* ptr, uint size, int count, delegate*<void*, void> destructor)
        {
            __ehvec_dtor(ptr, size, ((uint)count), destructor);
        }
        /// <summary>
        /// Allocates 128 bytes, 32 four-byte entries, and sets begin and end to the same encoded
        /// value, meaning an empty list. Returns 1 only when the lock is available; otherwise
        /// nothing is allocated and 0 is returned.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static unsafe int _initatexit_m()
        {
            unsafe
            {
                int result = 0;
                if (AllocateGlobalLock())
                {
                    var exitList = Marshal.AllocHGlobal(128);
                    __onexitbegin_m = ((delegate*<void>*)EncodePointer(exitList.ToPointer()));
                    __onexitend_m = __onexitbegin_m;
                    __exit_list_size = 32u;
                    result = 1;
                }
                return result;
            }
        }
        /// <summary>
        /// Same set-up for the app-domain list, but it returns 1 even when no lock was available
        /// and nothing was allocated.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static unsafe int _initatexit_app_domain()
        {
            unsafe
            {
                if (AllocateGlobalLock())
                {
                    var exitList = Marshal.AllocHGlobal(128);
                    __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(exitList.ToPointer());
                    __onexitend_app_domain = __onexitbegin_app_domain;
                    __exit_list_size_app_domain = 32u;
                }
                return 1;
            }
        }
        /// <summary>
        /// Uses the module that defines ThisModule, so tokens resolve against this module's
        /// metadata.
        /// </summary>
        [DebuggerStepThrough]
        internal static ModuleHandle GetThisModuleHandle()
        {
            return typeof(ThisModule).Module.ModuleHandle;
        }
        /// <summary>
        /// The argument carries a method metadata token, not a callable address. It is resolved in
        /// this module and the method's native entry point is returned; ResolveMethodHandle throws
        /// for a token that is not valid in this module.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static unsafe delegate*<void*> ResolvePInvokeTarget(delegate*<void*> methodToken)
        {
            unsafe
            {
                IntPtr p = GetThisModuleHandle().ResolveMethodHandle((int)(void*)methodToken).GetFunctionPointer();
                return (delegate*<void*>)p.ToPointer();
            }
        }
        #endregion
    }
