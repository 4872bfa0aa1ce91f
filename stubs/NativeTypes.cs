// Stand-in for the native (C++) types of the TestStand engine, the .NET adapter, ATL, the C++
// standard library and the C runtime that the module's managed code names. The host is not here:
// these declarations only let the module's code compile. Their values live in native memory that
// the host owns; the managed code reaches them through pointers and the Module1 natives only.

internal struct ArrayDataPointer { }
internal struct ArrayIndex { }
internal struct ArrayObj { }
internal struct BoolArrayObj { }
internal struct ContextHolder { }
internal struct DebugManagerBase { }
internal struct DotNetArgumentPtr { }
internal struct DotNetArgumentsPtr { }
internal struct DotNetAssemblyId { }
internal struct DotNetModule { }
internal struct DotNetModuleArgumentsPtr { }
internal struct DotNetParameter { }
internal struct DynamicString { }
internal struct EnumObj { }
internal struct GcRoot { }
internal struct HWND__ { }
internal struct IDispatch { }
internal struct IDispatchPtr { }
internal struct IManagedObject { }
internal struct IManagedObjectPtr { }
internal struct ITSDotNetAppDomainHolder { }
internal struct ITSDotNetAppDomainHolderPtr { }
internal struct ITSDotNetObjectHolder { }
internal struct ITSDotNetObjectHolderPtr { }
internal struct IUnknown { }
internal struct IUnknownPtr { }
internal struct LanguageSupport { }
internal struct Lockable { }
internal struct Locker { }
internal struct NumArrayObj { }
internal struct OSCriticalSection { }
internal struct ObjectArrayHolder { }
internal struct ParseOptions { }
internal struct PropertyObjectPtr { }
internal struct RString { }
internal struct RefArrayObj { }
internal struct SequenceContext { }
internal struct StrArrayObj { }
internal struct StringVector { }
internal struct TSAppDomainHolder { }
internal struct TSAppDomainInitializer { }
internal struct TSDotNetObjectHolder { }
internal struct TestObjectArrayObj { }
internal struct TestObjectHolder { }
internal struct TestObjectRef { }
internal struct TestStandNumber { }
internal struct UnmanagedDataForThisPtrHolder { }
internal struct _EXCEPTION_POINTERS { }
/// <summary>
/// Empty here, whereas the Windows GUID is a 16-byte struct of Data1, Data2, Data3 and Data4, so
/// neither its size nor its fields match.
/// </summary>
internal struct _GUID { }
internal struct _RTL_CRITICAL_SECTION { }
/// <summary>
/// Empty, unlike the Windows struct, which holds nLength, lpSecurityDescriptor and bInheritHandle.
/// </summary>
internal struct _SECURITY_ATTRIBUTES { }
internal struct _variant_t { }
internal struct tagSAFEARRAY { }
/// <summary>
/// Empty, unlike the OLE VARIANT, which carries a type tag and a value union.
/// </summary>
internal struct tagVARIANT { }
internal struct vm { }
internal struct vo { }

internal struct DotNetCall
{
    internal struct OptimizedDotNetCallInfo { }
}

internal struct TestObject
{
    internal enum Options { }
}

internal struct _bstr_t
{
    internal struct Data_t { }
}

internal enum DotNetModuleMemberTypes { }
internal enum LockAccessType { }
internal enum ParseState { }
internal enum kDecimalPointLocalizationOptions { }

// C runtime start-up state.
internal enum Progress
{
    NotStarted
}

internal enum __scrt_native_startup_state
{
    /// <summary>
    /// Only the first member is declared; the C runtime's enum also has initializing and
    /// initialized.
    /// </summary>
    uninitialized
}

internal unsafe partial class Module1
{
    // Nested here: a global Path would hide System.IO.Path in the project's own namespace.
    internal struct Path { }
}

namespace ExternalNames
{
    internal enum PropertyRepresentations
    {
        Double,
        Int64,
        UInt64
    }

    internal struct DotNetModuleArguments { }
}

namespace TS
{
    internal struct DotNetArgument { }
    internal struct DotNetArguments { }
    internal struct DotNetModuleArguments { }
    internal struct PropertyObject { }
}

namespace ATL
{
    internal struct CAtlComModule { }
    internal struct CAtlReleaseManagedClassFactories { }
    internal struct CAtlWinModule { }
    internal struct CTraceCategory { }
    internal struct ahp { }
    internal struct ahr { }
    internal struct aht { }
    internal struct ahv { }
    internal struct ahx { }
    internal struct ahz { }
    internal struct aib { }
    internal struct aid { }
    internal struct aif { }
    internal struct aih { }
    internal struct aij { }
    internal struct ail { }
    internal struct ain { }
    internal struct aip { }
    internal struct air { }
    internal struct ait { }
    internal struct aiv { }
    internal struct aix { }
    internal struct aiz { }
    internal struct ajb { }
    internal struct ajd { }
    internal struct ajf { }
    internal struct ajh { }
}

namespace std
{
    internal struct IntVector { }
    internal struct NumberVector { }
    internal struct PathEntry { }
    internal struct StringList { }
    internal struct alb { }
    internal struct alc { }
    internal struct db { }
    internal struct eq { }
    internal struct exception { }
    internal struct exception_ptr { }
    internal struct gl { }
    internal struct gm { }
    internal struct gp { }
    internal struct gq { }
    internal struct jn { }
    internal struct jp { }
    internal struct jq { }

    internal struct NarrowString
    {
        internal struct _Bxty { }
    }

    internal struct WideString
    {
        internal struct _Bxty { }
    }
}
