/*
 * Serializable enumerations for .NET class kinds, data types, member-access kinds and dispose
 * modes, plus flag sets for garbage-collection and specification-matching options.
 */
using System;

namespace DotNetAdapterManagedSupport
{
    [Serializable]
    public enum TSDotNetClassTypes
    {
        Class,
        AbstractClass,
        Struct,
        Interface
    }

    [Serializable]
    public enum TSDotNetTypes
    {
        Void,
        Boolean,
        Char,
        Byte,
        SByte,
        Int16,
        UInt16,
        Int32,
        UInt32,
        Int64,
        UInt64,
        Single,
        Double,
        Decimal,
        VariantBool,
        String,
        Enum,
        Struct,
        Object,
        IntPtr,
        UIntPtr,
        /// <summary>
        /// Float and Class are aliases with the same values as Single and Object, so a switch
        /// cannot list both names of a pair as separate cases.
        /// </summary>
        Float = Single,
        Class = Object
    }

    [Serializable]
    public enum TSDotNetMemberTypes
    {
        Constructor,
        Method,
        SetProperty,
        GetProperty,
        SetField,
        GetField,
        CreateRemote,
        UseExisting
    }

    [Serializable]
    public enum TSDisposeType
    {
        None,
        Normal,
        ArrayAware
    }

    [Flags]
    [Serializable]
    public enum TSDoDotNetGarbageCollectionOptions
    {
        Async = 1
    }

    /// <summary>
    /// The values are distinct bits, so options combine with bitwise OR. For example, Strict |
    /// ForRuntime gives 5.
    /// </summary>
    [Flags]
    [Serializable]
    public enum TSSpecificationMatchingOptions
    {
        Strict = 1,
        UpdateTemporaryInfo = 2,
        ForRuntime = 4,
        ThrowErrorForUnsupportedTypes = 8
    }
}
