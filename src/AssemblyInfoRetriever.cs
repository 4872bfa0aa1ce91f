/*
 * Builds a description of a .NET assembly's types and members in a TSAssemblyInfo: classes, struct
 * layouts, enums, member signatures and prototype strings, help IDs and dependent assemblies. It
 * serves either a configuration view or a runtime that keeps live reflection objects. A
 * constructor loads or accepts the assembly and creates or reuses the TSAssemblyInfo; RetrieveInfo
 * then walks the loadable types and hands each to RetrieveInfoForExportedType, which fills a
 * TSClassInfo through SetAllMembersForType and the member builders. Those builders call
 * SetDataTypeInfoForType for every parameter, return and field type, and that method recurses back
 * into RetrieveInfoForExportedType for closed generic and non-visible types, so referenced types
 * are registered too. Recursion ends because each class enters mClasses before its members are
 * read. The mForRuntimeUse flag, fixed at construction, decides throughout whether Type and
 * MemberInfo objects are kept or configuration-only data is gathered.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DotNetAdapterManagedSupport
{
    /// <summary>
    /// This class is responsible for loading an assembly and retrieving information
    /// about it. This class is used for both .NET reflection mode and .NET runtime mode:
    ///  - In .NET reflection mode it is used to retrieve information that is needed in
    ///  order to display the .NET adapter configuration.
    ///  - In .NET runtime mode it is used for an actual load, and also stores the
    ///  actual Type object for each type so that it may be used for invocation.
    /// </summary>
    public partial class AssemblyInfoRetriever
    {
        /// <summary>
        /// Assembly being described; set once by CommonConstruct and compared against to tell this
        /// assembly's types from external ones.
        /// </summary>
        private Assembly mAssembly;
        /// <summary>
        /// Result being filled, either passed in by the caller and extended or created in
        /// CommonConstruct. Its mClasses, mStructDefs and mEnums maps also act as the visited sets
        /// that stop recursive type registration.
        /// </summary>
        private TSAssemblyInfo mTSAssemblyInfo;
        /// <summary>
        /// True keeps Type, MemberInfo and Assembly objects for invocation and skips
        /// configuration-only work such as help-file lookup, file timestamps, sorted field lists
        /// and common-namespace detection.
        /// </summary>
        private bool mForRuntimeUse;
        /// <summary>
        /// Set while the members of a closed generic type are being retrieved, so closed generics
        /// reached from there are not marked as directly referenced; RetrieveInfoForExportedType
        /// saves and restores it around each call.
        /// </summary>
        private bool mRetrievingFullySpecifiedGenericType;
        /// <summary>
        /// Created empty for each retriever; keyed by interface Type, each value mapping strings to
        /// member entries.
        /// </summary>
        private Dictionary<Type, Dictionary<string, TSMemberInfo>> mCachedInterfaceMembers;

        /// <summary>
        /// Wraps an assembly that is already loaded; a null existingTSAssemblyInfo makes
        /// CommonConstruct create and seed a new TSAssemblyInfo, otherwise new data is added to the
        /// one given.
        /// </summary>
        public AssemblyInfoRetriever(Assembly assembly, TSAssemblyInfo existingTSAssemblyInfo, [MarshalAs(UnmanagedType.U1)] bool forRuntimeUse)
        {
            CommonConstruct(assembly, existingTSAssemblyInfo, forRuntimeUse);
        }

        /// <summary>
        /// Loads the assembly from a strong name when isStrongName is true, or from a file path
        /// otherwise, then runs the same setup as the other constructor.
        /// </summary>
        public AssemblyInfoRetriever(string strongNameOrPath, [MarshalAs(UnmanagedType.U1)] bool isStrongName, TSAssemblyInfo existingTSAssemblyInfo, [MarshalAs(UnmanagedType.U1)] bool forRuntimeUse)
        {
            Assembly assembly = null;
            try
            {
                // Load the assembly
                if (isStrongName)
                {
                    // Tries a full Assembly.Load first and falls back to a partial-name load; see
                    // LoadAssemblyByName.
                    assembly = LoadAssemblyByName(strongNameOrPath);
                }
                else
                {
                    // Tries LoadFrom, then a name-based load, and may turn a bad-image failure
                    // into a bitness error; see LoadAssemblyByFilePath.
                    assembly = LoadAssemblyByFilePath(strongNameOrPath);
                }
            }
            catch (FileLoadException fe)
            {
                // Gives known FileLoadException cases a chance to surface as a more specific
                // error; if the helper returns, the bare throw rethrows the original exception
                // with its stack trace intact.
                HandleKnownFileLoadExceptions(fe, strongNameOrPath, isStrongName);
                throw;
            }

            // Only reached when a load succeeded, since both loaders either return an assembly or
            // throw.
            CommonConstruct(assembly, existingTSAssemblyInfo, forRuntimeUse);
        }

        /// <summary>
        /// Serializes assembly information into mTSAssemblyInfo.
        /// </summary>
        public void RetrieveInfo()
        {
            Type[] exportedTypes = null;
            Type currentType;
            int currentTypeNum;
            Exception[] loaderExceptions;
            ReflectionTypeLoadException rtle = null;
            Exception e;
            string nameSpace;

            // In configuration mode the common namespace starts as the assembly's simple name and
            // each visible non-generic type narrows it through DetermineCommonNamespace.
            if (mForRuntimeUse)
            {
                // The .NET Adapter runtime source doesn't support the "examine contained
                // types" optimization for the common class namespace, so never determine it when
                // retrieving assembly info for the .NET Adapter runtime source.
                nameSpace = String.Empty;
            }
            else
            {
                nameSpace = mAssembly.GetName().Name;
            }

            mTSAssemblyInfo.mCommonClassNamespace = nameSpace;

            // Stays null only if GetTypes fails with something other than
            // ReflectionTypeLoadException, and that exception then propagates out of this method.
            exportedTypes = null;
            try
            {
                // Public types only; on any failure the code falls back to every type in the
                // assembly, and the IsVisible check below still drops the non-public ones.
                exportedTypes = mAssembly.GetExportedTypes();
            }
            catch (Exception)
            {
                try
                {
                    // A ReflectionTypeLoadException still carries the types that did load, with
                    // null entries for the ones that failed.
                    exportedTypes = mAssembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    rtle = ex;
                    exportedTypes = rtle.Types;
                    loaderExceptions = rtle.LoaderExceptions;
                    if (0 < loaderExceptions.Length)
                        for (int j = 0; j < loaderExceptions.Length; ++j)
                        {
                            e = loaderExceptions[j];
                            // Keyed by the message itself, so one failure reported for many types
                            // is stored once.
                            mTSAssemblyInfo.mUnloadableTypeErrors[e.Message] = e.Message;
                        }
                }
            }

            // Here exportedTypes came either from a successful call or from the loader exception's
            // Types array.
            if (0 < exportedTypes.Length)
                for (currentTypeNum = 0; currentTypeNum < exportedTypes.Length; ++currentTypeNum)
                {
                    currentType = exportedTypes[currentTypeNum];
                    // Null slots come from failed loads. Generic types defined in an assembly are
                    // open definitions, which are not described; closed generics are registered
                    // later when member types reference them.
                    if ((currentType != null) && currentType.IsVisible && !currentType.IsGenericType)
                    {
                        if (mForRuntimeUse)
                        {
                            // Runtime mode only records each Type by full name in this pass; no
                            // member data is built for it here.
                            mTSAssemblyInfo.mAllClassTypes.Add(currentType.FullName, currentType);
                        }
                        else
                        {
                            // Add information about the type
                            RetrieveInfoForExportedType(currentType, null);
                        }
                    }
                }

            // The trailing dot turns the value into a prefix. E.g. a start of Alpha.Beta narrowed
            // by types in Alpha.Beta.Io and then Alpha.Net gives Alpha, stored as "Alpha.". An
            // empty value, as in runtime mode or once any type sits in the global namespace, stays
            // empty.
            if (!String.IsNullOrEmpty(mTSAssemblyInfo.mCommonClassNamespace))
                mTSAssemblyInfo.mCommonClassNamespace += ".";
        }

        /// <summary>
        /// Adds one TSClassInfo for exportedType to mClasses, plus a struct or enum definition when
        /// it is one, then registers the closed generic interfaces and base classes it uses.
        /// Non-generic types are keyed by FullName and closed generics by
        /// typeNameForFullySpecifiedGenericType, the display name built in SetDataTypeInfoForType,
        /// so callers must pass that name for them. A type already in mClasses is left as it is,
        /// which stops recursion through self-referencing member types.
        /// </summary>
        public void RetrieveInfoForExportedType(Type exportedType, string typeNameForFullySpecifiedGenericType)
        {
            // Restored in the finally block, so a nested call for a closed generic cannot leave
            // the flag set for its caller.
            bool saveRetrievingFullySpecifiedGenericType = mRetrievingFullySpecifiedGenericType;
            try
            {
                TSClassInfo currentClass = null;
                // Closed generics such as List<int> qualify; open definitions such as List<T> do
                // not.
                bool isFullySpecifiedGeneric = exportedType.IsGenericType && !exportedType.ContainsGenericParameters;

                // Etch out the type
                if (isFullySpecifiedGeneric)
                {
                    // For a type already registered, a direct reference still sets the
                    // direct-reference flag, even if the type was first reached indirectly, but
                    // nothing is rebuilt.
                    if (mTSAssemblyInfo.mClasses.TryGetValue(typeNameForFullySpecifiedGenericType, out currentClass))
                    {
                        if (!saveRetrievingFullySpecifiedGenericType)
                        {
                            currentClass.mIsDirectlyReferencedFullySpecifiedGeneric = true;
                        }
                        return;
                    }
                    else
                    {
                        currentClass = new TSClassInfo(String.Empty);
                        // Registered before any members are read, so a member type that refers
                        // back to this generic finds it at the TryGetValue above and returns.
                        mTSAssemblyInfo.mClasses.Add(typeNameForFullySpecifiedGenericType, currentClass);
                        // The generic definition may come from another assembly, such as a
                        // framework collection; its file's last write time is then recorded next
                        // to the main assembly's.
                        AddDependentAssemblyFileDateTimeUtcIfNeeded(exportedType.GetGenericTypeDefinition().Assembly);

                        currentClass.mIsFullySpecifiedGeneric = true;
                        if (!saveRetrievingFullySpecifiedGenericType)
                        {
                            currentClass.mIsDirectlyReferencedFullySpecifiedGeneric = true;
                        }
                        // From here on, closed generics reached through this type's members count
                        // as indirect references.
                        mRetrievingFullySpecifiedGenericType = true;
                    }
                }
                else if (!mTSAssemblyInfo.mClasses.ContainsKey(exportedType.FullName))
                {
                    currentClass = new TSClassInfo(mTSAssemblyInfo.mHelpFilePath);
                    // Entered before its members are processed, for the same recursion-stopping
                    // reason as the generic branch.
                    mTSAssemblyInfo.mClasses.Add(exportedType.FullName, currentClass);
                }
                else // this class type was already added
                {
                    return;
                }
                {
                    // The TS kind of the type decides below which synthetic members (default
                    // constructor, remote creation) and extra definitions (struct layout, enum
                    // values) are added.
                    TSDotNetTypes tsExportedType = TSUtilities.ConvertTypeToTestStandType(exportedType);

                    if (mForRuntimeUse)
                    {
                        currentClass.mType = exportedType;
                    }

                    // Class is the default and the checks run in order, so a struct is never
                    // labelled abstract, while a static class, which reflection reports as
                    // abstract, becomes AbstractClass.
                    currentClass.mClassType = TSDotNetClassTypes.Class;
                    if (tsExportedType == TSDotNetTypes.Struct)
                        currentClass.mClassType = TSDotNetClassTypes.Struct;
                    else if (exportedType.IsInterface)
                        currentClass.mClassType = TSDotNetClassTypes.Interface;
                    else if (exportedType.IsAbstract)
                        currentClass.mClassType = TSDotNetClassTypes.AbstractClass;
                    currentClass.mName = isFullySpecifiedGeneric ? typeNameForFullySpecifiedGenericType : exportedType.FullName;

                    // "T:" plus the display name, or empty when no XML help file was found for the
                    // assembly.
                    currentClass.mHelpStringMemberName = DetermineClassHelpStringMemberName(exportedType);
                    currentClass.mHelpString = null;
                    currentClass.mHasConstructors = false;
                    currentClass.mInstanceMembersCount = 0;
                    // Non-visible types get here through SetDataTypeInfoForType, when a member's
                    // type is internal or private.
                    currentClass.mIsInternal = !exportedType.IsVisible;

                    // Fills mMembers and the member counts. It runs before the synthetic members
                    // below, so a real member with the same signature and distance keeps its
                    // place.
                    SetAllMembersForType(exportedType, currentClass, typeNameForFullySpecifiedGenericType);

                    if (tsExportedType == TSDotNetTypes.Struct)
                    {
                        // The struct's field layout goes to mStructDefs, separate from the class
                        // member list.
                        AddStructDefInfo(exportedType, typeNameForFullySpecifiedGenericType);

                        {
                            // Reflection does not list the implicit parameterless constructor of a
                            // value type, so one is added here. If the struct declares its own
                            // parameterless constructor, the entry SetAllMembersForType already
                            // added has the same signature and distance and is kept.
                            TSMemberInfo currentMemberInfo = new TSMemberInfo();
                            currentMemberInfo.mMemberType = TSDotNetMemberTypes.Constructor;
                            if (isFullySpecifiedGeneric)
                            {
                                currentMemberInfo.mName = typeNameForFullySpecifiedGenericType;
                                // The constructor is named without its namespace; e.g. a built
                                // name Alpha.Box<Int32> in namespace Alpha gives Box<Int32> and
                                // the signature Box<Int32>().
                                if (currentMemberInfo.mName.StartsWith(exportedType.Namespace + ".", StringComparison.Ordinal))
                                {
                                    currentMemberInfo.mName = currentMemberInfo.mName.Substring(exportedType.Namespace.Length + 1);
                                }
                            }
                            else
                            {
                                currentMemberInfo.mName = exportedType.Name;
                            }
                            // Set directly rather than through
                            // GenerateAndSetSignatureAndPrototypeString; the prototype puts the
                            // struct's full name in front, e.g. "Alpha.Point Point()".
                            currentMemberInfo.mSignature = currentMemberInfo.mName + "()";
                            currentMemberInfo.mPrototypeString = (isFullySpecifiedGeneric ? typeNameForFullySpecifiedGenericType : exportedType.FullName) + " " + currentMemberInfo.mSignature;
                            currentMemberInfo.mIsStatic = false;
                            currentMemberInfo.mBaseClassDistance = 0;
                            currentMemberInfo.mHelpStringMemberName = string.Empty;
                            currentMemberInfo.mHelpString = null;
                            currentMemberInfo.mReturnValue = new TSReturnValueInfo();
                            currentMemberInfo.mReturnValue.mHelpString = null;
                            // The return type is the struct itself; this also fills its
                            // external-assembly index.
                            SetDataTypeInfoForType(currentMemberInfo.mReturnValue, exportedType);
                            AddMemberToListIfNotHidden(currentClass, currentClass.mMembers, currentMemberInfo);
                        }
                    }

                    // Only types of the Struct or Object kind get a remote-creation entry, whose
                    // one parameter is a string.
                    if (tsExportedType == TSDotNetTypes.Struct || tsExportedType == TSDotNetTypes.Object)
                    {
                        {
                            TSMemberInfo currentMemberInfo = new TSMemberInfo();
                            currentMemberInfo.mMemberType = TSDotNetMemberTypes.CreateRemote;
                            currentMemberInfo.mName = "Create Remote Object";
                            currentMemberInfo.mIsStatic = false;
                            currentMemberInfo.mBaseClassDistance = 0;
                            currentMemberInfo.mHelpStringMemberName = string.Empty;
                            currentMemberInfo.mHelpString = null;
                            currentMemberInfo.mReturnValue = new TSReturnValueInfo();
                            currentMemberInfo.mReturnValue.mHelpString = null;
                            SetDataTypeInfoForType(currentMemberInfo.mReturnValue, exportedType);

                            TSParameterInfo currentParameterInfo = new TSParameterInfo();
                            // The parameter name is looked up with GetRString rather than written
                            // in code.
                            currentParameterInfo.mName = ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "REMOTE_URI_PARAM_NAME");
                            currentParameterInfo.mHelpString = null;
                            currentParameterInfo.mDefaultValue = null;
                            currentParameterInfo.mIsOutOnly = false;
                            currentParameterInfo.mIsLcid = false;
                            currentParameterInfo.mIsOptional = false;
                            SetDataTypeInfoForType(currentParameterInfo, typeof(string));
                            currentMemberInfo.mParameters.Add(currentParameterInfo);
                            // Gives the signature "Create Remote Object(<string type>)", with the
                            // object's type at the front of the prototype.
                            GenerateAndSetSignatureAndPrototypeString(currentMemberInfo);
                            AddMemberToListIfNotHidden(currentClass, currentClass.mMembers, currentMemberInfo);
                        }
                    }

                    if (tsExportedType == TSDotNetTypes.Enum)
                        AddEnumInfo(exportedType);

                    {
                        // Every newly registered type, interfaces and enums included, gets this
                        // entry. Its one parameter takes an instance of the type, and with no
                        // return value its prototype starts with Void.
                        TSMemberInfo currentMemberInfo = new TSMemberInfo();
                        currentMemberInfo.mMemberType = TSDotNetMemberTypes.UseExisting;
                        currentMemberInfo.mName = "Use Existing Object";
                        currentMemberInfo.mIsStatic = false;
                        currentMemberInfo.mBaseClassDistance = 0;
                        currentMemberInfo.mHelpStringMemberName = string.Empty;
                        currentMemberInfo.mHelpString = null;
                        currentMemberInfo.mReturnValue = null;

                        TSParameterInfo currentParameterInfo = new TSParameterInfo();
                        currentParameterInfo.mName = ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "EXISTING_OBJECT_PARAM_NAME");
                        currentParameterInfo.mHelpString = null;
                        currentParameterInfo.mDefaultValue = null;
                        currentParameterInfo.mIsOutOnly = false;
                        currentParameterInfo.mIsLcid = false;
                        currentParameterInfo.mIsOptional = false;
                        SetDataTypeInfoForType(currentParameterInfo, exportedType);
                        currentMemberInfo.mParameters.Add(currentParameterInfo);
                        GenerateAndSetSignatureAndPrototypeString(currentMemberInfo);
                        AddMemberToListIfNotHidden(currentClass, currentClass.mMembers, currentMemberInfo);
                    }

                    // Snapshot taken after all real and synthetic members are in; anything added
                    // to mMembers later would not appear in it.
                    currentClass.mMembersSortedByMemberName = new List<TSMemberInfo>(currentClass.mMembers.Values);
                    currentClass.mMembersSortedByMemberName.Sort(new MemberNameComparerForSortingOnly());

                    // Set mCommonClassNamespace for .NET adapter configuration page
                    if (!mForRuntimeUse && !isFullySpecifiedGeneric && exportedType.IsVisible)
                    {
                        // Only visible, non-generic types narrow the namespace. The types that
                        // SetDataTypeInfoForType recurses into are closed generics or non-visible
                        // ones, so references to other assemblies leave it unchanged.
                        mTSAssemblyInfo.mCommonClassNamespace = DetermineCommonNamespace(mTSAssemblyInfo.mCommonClassNamespace, exportedType.Namespace);
                    }
                }

                // Check for any referenced fully-specified generic types.
                Type[] implementedInterfaceTypes = exportedType.GetInterfaces();
                // Closed generic interfaces, e.g. IEquatable<Int32>, go through
                // SetDataTypeInfoForType only for its side effect of registering them as classes;
                // the filled TSDataTypeInfo is discarded.
                for (int i = 0; i < implementedInterfaceTypes.Length; ++i)
                {
                    Type implementedInterfaceType = implementedInterfaceTypes[i];
                    if (implementedInterfaceType.IsGenericType && !implementedInterfaceType.ContainsGenericParameters)
                    {
                        TSDataTypeInfo dataTypeInfo = new TSDataTypeInfo();
                        SetDataTypeInfoForType(dataTypeInfo, implementedInterfaceType);
                    }
                }

                // Does the same for every closed generic ancestor in the base chain, not just the
                // direct base.
                for (Type baseType = exportedType.BaseType; baseType != null; baseType = baseType.BaseType)
                {
                    if (baseType.IsGenericType && !baseType.ContainsGenericParameters)
                    {
                        TSDataTypeInfo dataTypeInfo = new TSDataTypeInfo();
                        SetDataTypeInfoForType(dataTypeInfo, baseType);
                    }
                }
            }

            finally
            {
                // Undoes any change made for a closed generic, even when an exception leaves the
                // method.
                mRetrievingFullySpecifiedGenericType = saveRetrievingFullySpecifiedGenericType;
            }
        }

        /// <summary>
        /// The info built so far; read it after RetrieveInfo or RetrieveInfoForExportedType has
        /// run.
        /// </summary>
        public TSAssemblyInfo AssemblyInfo
        {
            get { return mTSAssemblyInfo; }
        }
        #region Static Utility Methods

        /// <summary>
        /// Renders a filled TSDataTypeInfo. A pointer level above zero is passed as the isPointer
        /// argument, so any pointer type prints as TSUnsupportedType.
        /// </summary>
        private static string GetTypeStringForSignature(TSDataTypeInfo tsDataTypeInfo)
        {
            bool hasByRef = tsDataTypeInfo.mPointerLevel > 0;
            return GetTypeStringForSignature(tsDataTypeInfo.mTestStandType, tsDataTypeInfo.mTypeName, tsDataTypeInfo.mIsByRef, tsDataTypeInfo.mNumDimensions, hasByRef);
        }

        /// <summary>
        /// Builds the type text used in signatures. Numeric and Boolean kinds lose a leading
        /// "System.", then array brackets and a ByRef suffix are added. E.g. Int32 with
        /// mNumDimensions {2,1} passed by reference gives "Int32[,][] ByRef", while other kinds
        /// keep their full name. These strings form the member-list keys, so changing the format
        /// changes which members count as the same.
        /// </summary>
        public static string GetTypeStringForSignature(TSDotNetTypes testStandType, string typeName, [MarshalAs(UnmanagedType.U1)] bool isByRef, int[] numArrayDimensions, [MarshalAs(UnmanagedType.U1)] bool isPointer)
        {
            string result = typeName;
            bool shortenNames = false;
            const string systemNamespace = "System.";
            switch (testStandType)
            {
                case TSDotNetTypes.Boolean:
                case TSDotNetTypes.Char:
                case TSDotNetTypes.Byte:
                case TSDotNetTypes.SByte:
                case TSDotNetTypes.Int16:
                case TSDotNetTypes.UInt16:
                case TSDotNetTypes.Int32:
                case TSDotNetTypes.UInt32:
                case TSDotNetTypes.Int64:
                case TSDotNetTypes.UInt64:
                case TSDotNetTypes.Float:
                case TSDotNetTypes.Double:
                case TSDotNetTypes.Decimal:
                case TSDotNetTypes.VariantBool:
                    shortenNames = true;
                    break;
                default:
                    break;
            }

            // A pointer ignores the array and ByRef parts entirely.
            if (isPointer)
            {
                result = "TSUnsupportedType";
            }
            else
            {
                if (shortenNames && typeName.StartsWith(systemNamespace, StringComparison.Ordinal))
                    result = typeName.Substring(systemNamespace.Length);

                // Each entry is one array level's rank, outermost first; rank n prints n-1 commas,
                // so rank 1 is [] and rank 3 is [,,].
                if (numArrayDimensions != null)
                {
                    for (int i = 0; i < numArrayDimensions.Length; ++i)
                    {
                        result += "[";
                        for (int j = 0; j < numArrayDimensions[i] - 1; ++j)
                        {
                            result += ",";
                        }
                        result += "]";
                    }
                }
                if (isByRef)
                {
                    result += " ByRef";
                }
            }

            return result;
        }

        /// <summary>
        /// Tries Assembly.Load with the given name. On any failure it tries LoadWithPartialName
        /// and, if that finds nothing, rethrows the original Load exception.
        /// </summary>
        private static Assembly LoadAssemblyByName(string name)
        {
            Assembly result = null;
            try
            {
                result = Assembly.Load(name);
            }
            catch (Exception)
            {
                // Try and load the name assuming it's only a single word and we have a name that contains the
                // public key. Hopefully this is the case because we don't want to enumerate all the partial
                // assemblies.
                result = Assembly.LoadWithPartialName(name);
                if (result == null)
                {
                    // The bare throw keeps the Assembly.Load exception and its stack trace.
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Loads from a path and, if that fails, treats the same string as an assembly name. When
        /// both fail, the LoadFrom exception is thrown. The exception is a BadImageFormatException
        /// for a file whose header reports AMD64, which becomes a wrong-bitness engine error with
        /// the LoadFrom exception as its inner exception.
        /// </summary>
        private static Assembly LoadAssemblyByFilePath(string filePath)
        {
            Assembly result = null;
            try
            {
                result = Assembly.LoadFrom(filePath);
            }
            catch (Exception ex1)
            {
                try
                {
                    // Make sure an OS-specific assembly search hasn't found what we are looking for.
                    result = LoadAssemblyByName(filePath);
                }
                catch (Exception)
                {
                    if (ex1 is BadImageFormatException)
                    {
                        bool addHelp = false;
                        // Resource key of the wrong-bitness message; used only when the file
                        // reports a 64-bit architecture.
                        string wrongBitness = "LOAD_DLL_WRONG_BITNESS_ELAB_32";

                        try
                        {
                            // Reading the header can itself fail, e.g. for a file that is not a
                            // .NET assembly; addHelp then stays false and the original exception
                            // is thrown.
                            addHelp = (AssemblyName.GetAssemblyName(filePath).ProcessorArchitecture == ProcessorArchitecture.Amd64);
                        }
                        catch (Exception)
                        {
                            // Ignore any exceptions when checking if processor architecture is 64-bit.
                        }

                        if (addHelp)
                        {
                            ManagedToUnmanagedUtilities.ThrowManagedTEException(
                                ManagedToUnmanagedUtilities.GetRString("ERR_DESCR", wrongBitness),
                                TEError.TE_MP_ENGINE_FAILED_TO_LOAD_ASM,
                                ex1
                            );
                        }
                    }

                    // Throws the LoadFrom failure rather than the name-load failure, since the
                    // input was a path.
                    throw ex1;
                }
            }

            return result;
        }
        #endregion

        #region Instance Methods
        /// <summary>
        /// Shared by both constructors. Per-retriever state is always reset, but the TSAssemblyInfo
        /// is seeded only when none was passed in, so an existing one keeps its id, paths and
        /// timestamps.
        /// </summary>
        private void CommonConstruct(Assembly assembly, TSAssemblyInfo existingTSAssemblyInfo, [MarshalAs(UnmanagedType.U1)] bool forRuntimeUse)
        {
            mAssembly = assembly;
            mTSAssemblyInfo = existingTSAssemblyInfo;
            mForRuntimeUse = forRuntimeUse;
            mRetrievingFullySpecifiedGenericType = false;
            mCachedInterfaceMembers = new Dictionary<Type, Dictionary<string, TSMemberInfo>>();

            if (mTSAssemblyInfo == null)
            {
                // Created with the current count returned by
                // AssemblyInfoManager.GetUnloadAllModulesCount.
                TSAssemblyInfo newTSAssemblyInfo = new TSAssemblyInfo(AssemblyInfoManager.GetUnloadAllModulesCount());
                mTSAssemblyInfo = newTSAssemblyInfo;

                // This member is only used for .NET Adapter Runtime
                if (mForRuntimeUse)
                {
                    newTSAssemblyInfo.mAssembly = mAssembly;
                }

                // GAC assemblies are identified by full name with the flag true, others by file
                // location with the flag false; the external and declaring assembly ids below
                // follow the same rule.
                if (mAssembly.GlobalAssemblyCache)
                {
                    mTSAssemblyInfo.mAssemblyId = new TSAssemblyId(mAssembly.FullName, true);
                }
                else
                {
                    mTSAssemblyInfo.mAssemblyId = new TSAssemblyId(mAssembly.Location, false);
                }
                mTSAssemblyInfo.mFullName = mAssembly.FullName;
                mTSAssemblyInfo.mFilePath = mAssembly.Location;
                mTSAssemblyInfo.mCommonClassNamespace = String.Empty;

                // These two members are only used for the .NET Adapter Configuration
                if (!mForRuntimeUse)
                {
                    // Empty when no XML documentation file is found, which turns off all help-ID
                    // generation.
                    mTSAssemblyInfo.mHelpFilePath = DetermineXmlCommentFilePath(mAssembly);
                    // Location can be empty, e.g. for an assembly loaded from a byte array, so
                    // existence is checked before reading the time.
                    if (File.Exists(mTSAssemblyInfo.mFilePath))
                    {
                        DateTime lastWriteTimeUtc = File.GetLastWriteTimeUtc(mTSAssemblyInfo.mFilePath);
                        mTSAssemblyInfo.mAssemblyFileDateTimeUtc = lastWriteTimeUtc;
                    }
                }
            }
        }

        /// <summary>
        /// Records another assembly file's last write time once per location, in configuration mode
        /// only. The main assembly is skipped because its time is kept in mAssemblyFileDateTimeUtc,
        /// and a location that does not exist is not recorded, so it is checked again on the next
        /// call.
        /// </summary>
        private void AddDependentAssemblyFileDateTimeUtcIfNeeded(Assembly dependentAssembly)
        {
            if ((!mForRuntimeUse) && (dependentAssembly != mAssembly) && (!mTSAssemblyInfo.mAdditionalDependentAssemblyFileDateTimeUtc.ContainsKey(dependentAssembly.Location)))
            {
                if (File.Exists(dependentAssembly.Location))
                {
                    DateTime lastWriteTimeUtc = File.GetLastWriteTimeUtc(dependentAssembly.Location);
                    mTSAssemblyInfo.mAdditionalDependentAssemblyFileDateTimeUtc.Add(dependentAssembly.Location, lastWriteTimeUtc);
                }
            }
        }

        /// <summary>
        /// Describes an enum: names and values come from Enum, and the values are stored in an
        /// array typed by the underlying kind.
        /// </summary>
        private void AddEnumInfo(Type enumType)
        {
            TSEnumInfo enumInfo = new TSEnumInfo();
            if (mForRuntimeUse)
            {
                enumInfo.mType = enumType;
            }
            enumInfo.mEnumNames = Enum.GetNames(enumType);
            enumInfo.mUnderlyingType = TSUtilities.ConvertTypeToTestStandType(Enum.GetUnderlyingType(enumType));
            Array localEnumValues = Enum.GetValues(enumType);
            int numValues = localEnumValues.Length;

            // Int64 and UInt64 get exact 64-bit arrays; every smaller integral underlying type
            // fits exactly in a double, e.g. a UInt32 value of 4294967295 is stored as
            // 4294967295.0.
            switch (enumInfo.mUnderlyingType)
            {
                case TSDotNetTypes.Int64:
                    enumInfo.mEnumValues = new Int64[numValues];
                    break;
                case TSDotNetTypes.UInt64:
                    enumInfo.mEnumValues = new UInt64[numValues];
                    break;
                default:
                    enumInfo.mEnumValues = new double[numValues];
                    break;
            }

            if (0 < numValues)
                for (int i = 0; i < numValues; ++i)
                {
                    // Enum.GetNames and Enum.GetValues use the same order, so names[i] pairs with
                    // values[i].
                    enumInfo.mEnumValues.SetValue(Module1.ConvertEnumValue(enumInfo.mUnderlyingType, localEnumValues.GetValue(i)), i);
                }

            // Keyed by FullName; each enum gets here once because the caller returns early for
            // types already in mClasses.
            mTSAssemblyInfo.mEnums.Add(enumType.FullName, enumInfo);
        }

        /// <summary>
        /// Builds the field layout for a struct, in which every instance field, public or not,
        /// becomes a Get and a Set entry.
        /// </summary>
        private void AddStructDefInfo(Type structType, string typeNameForFullySpecifiedGenericType)
        {
            TSStructDefInfo structDefInfo;

            bool isFullySpecifiedGeneric;
            if (structType.IsGenericType && !structType.ContainsGenericParameters)
            {
                isFullySpecifiedGeneric = true;
                // Already built under this display name, e.g. through another member that uses the
                // same closed generic struct.
                if (mTSAssemblyInfo.mStructDefs.ContainsKey(typeNameForFullySpecifiedGenericType))
                    return;

                structDefInfo = new TSStructDefInfo(String.Empty);
                // True for closed Nullable<T> such as Nullable<Int32>; typeof(Nullable<>) is
                // already the definition, so GetGenericTypeDefinition returns the same type.
                structDefInfo.mIsReallyNullableType = structType.GetGenericTypeDefinition() == typeof(Nullable<>).GetGenericTypeDefinition();
                // Closed generics are registered before their fields are read; non-generic structs
                // are added only at the end, keyed by FullName.
                mTSAssemblyInfo.mStructDefs.Add(typeNameForFullySpecifiedGenericType, structDefInfo);
                AddDependentAssemblyFileDateTimeUtcIfNeeded(structType.GetGenericTypeDefinition().Assembly);
            }
            else
            {
                isFullySpecifiedGeneric = false;
                structDefInfo = new TSStructDefInfo(mTSAssemblyInfo.mHelpFilePath);
            }

            if (mForRuntimeUse)
            {
                structDefInfo.mType = structType;
            }

            // Static fields are not part of an instance's layout and are left out; non-public
            // instance fields are included.
            FieldInfo[] instanceFields = structType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            int currentFieldOrderNumber = 0;
            for (int i = 0; i < instanceFields.Length; ++i)
            {
                // A null class info marks these as struct fields, so each gets both a Get and a
                // Set entry with consecutive order numbers.
                AddFieldInfoToList(null, structDefInfo.mFields, structType, instanceFields[i], ref currentFieldOrderNumber);
            }

            if (!mForRuntimeUse)
            {
                structDefInfo.mFieldsSortedByMemberName = new List<TSMemberInfo>(structDefInfo.mFields.Values);
                structDefInfo.mFieldsSortedByMemberName.Sort(new MemberNameComparerForSortingOnly());
                structDefInfo.mFieldsSortedByOriginalOrder = new List<TSMemberInfo>(structDefInfo.mFields.Values);
                // Original order follows mOrderNumber, i.e. the order GetFields returned, with
                // each field's Get before its Set.
                structDefInfo.mFieldsSortedByOriginalOrder.Sort(new OrderNumberComparer());
            }

            // Each field added two entries, so half the count is the field count; e.g. three
            // fields give six entries and a total of 3.
            structDefInfo.mTotalNumberOfFields = structDefInfo.mFields.Count / 2;
            if (!isFullySpecifiedGeneric)
            {
                mTSAssemblyInfo.mStructDefs.Add(structType.FullName, structDefInfo);
            }
        }

        /// <summary>
        /// Adds one method or constructor to the class's member list; a null result from the
        /// creator, for accessors and generic methods, adds nothing.
        /// </summary>
        private void AddMethodOrConstructorInfoToClass(TSClassInfo tsClassInfo, Type classType, string typeNameForFullySpecifiedGenericType, MethodBase methodBase)
        {
            TSMemberInfo currentMemberInfo = CreateMethodOrConstructorTSMemberInfo(classType, methodBase, typeNameForFullySpecifiedGenericType);
            if (currentMemberInfo != null)
            {
                AddMemberToListIfNotHidden(tsClassInfo, tsClassInfo.mMembers, currentMemberInfo);
            }
        }

        /// <summary>
        /// Keeps at most one member per signature. A new member replaces an existing one only when
        /// it is declared nearer, with a smaller mBaseClassDistance; on a tie or a farther
        /// declaration it is dropped and false is returned. E.g. Foo() on the class (distance 0)
        /// replaces Foo() from its base (1). With a class info, members whose IsInstanceMember is
        /// true are counted, and a Constructor entry otherwise sets mHasConstructors.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool AddMemberToListIfNotHidden(TSClassInfo tsClassInfo, SortedList<string, TSMemberInfo> list, TSMemberInfo tsMemberInfo)
        {
            bool memberAdded = true;
            TSMemberInfo overriddenMemberInfo = null;
            if (list.TryGetValue(tsMemberInfo.mSignature, out overriddenMemberInfo))
            {
                if (overriddenMemberInfo.mBaseClassDistance > tsMemberInfo.mBaseClassDistance)
                {
                    list[tsMemberInfo.mSignature] = tsMemberInfo;
                    // The replaced member no longer counts; the new one is counted below.
                    if (tsClassInfo != null && overriddenMemberInfo.IsInstanceMember)
                        tsClassInfo.mInstanceMembersCount--;
                }
                else
                {
                    memberAdded = false;
                }
            }
            else
            {
                list.Add(tsMemberInfo.mSignature, tsMemberInfo);
            }
            if (memberAdded && tsClassInfo != null)
            {
                if (tsMemberInfo.IsInstanceMember)
                    tsClassInfo.mInstanceMembersCount++;
                else if (tsMemberInfo.mMemberType == TSDotNetMemberTypes.Constructor)
                    tsClassInfo.mHasConstructors = true;
            }
            return memberAdded;
        }

        // Sets up dataTypeInfo.
        private void SetDataTypeInfoForType(TSDataTypeInfo dataTypeInfo, Type dataType)
        {
            Type currentType = dataType;

            // Fills dataTypeInfo for one type. It strips by-ref, array and pointer wrappers into
            // flags and names the remaining element type. It registers closed generic and
            // non-visible element types as classes through RetrieveInfoForExportedType and links
            // types from other assemblies to an external-assembly index.
            dataTypeInfo.mIsByRef = false;
            dataTypeInfo.mPointerLevel = 0;
            dataTypeInfo.mNumDimensions = null;

            // Wrappers are peeled from the outside in; e.g. a ref int[,][] parameter sets
            // mIsByRef, then the array branch records ranks {2,1} and leaves Int32.
            while (currentType.IsByRef || currentType.IsArray || currentType.IsPointer)
            {
                if (currentType.IsByRef)
                {
                    dataTypeInfo.mIsByRef = true;
                    currentType = currentType.GetElementType();
                }
                else if (currentType.IsArray)
                {
                    // Counts the directly nested array levels first, then walks them, recording
                    // each level's rank.
                    int rank = 0;
                    for (Type elementType = currentType; elementType.IsArray; elementType = elementType.GetElementType())
                        ++rank;
                    dataTypeInfo.mNumDimensions = new int[rank];
                    for (int i = 0; i < rank; ++i)
                    {
                        dataTypeInfo.mNumDimensions[i] = currentType.GetArrayRank();
                        currentType = currentType.GetElementType();
                    }
                }
                else if (currentType.IsPointer)
                {
                    // Each pointer level is counted; any nonzero count later prints as
                    // TSUnsupportedType.
                    dataTypeInfo.mPointerLevel++;
                    currentType = currentType.GetElementType();
                }
            }
            if (mForRuntimeUse)
            {
                dataTypeInfo.mBaseType = currentType;
            }
            if (currentType.IsGenericType)
            {
                if (currentType.ContainsGenericParameters)
                {
                    // The .NET Adapter does not support generics with open type parameters.
                    // This may occur if using System.List<> or System.IComparable<> directly vs.
                    // using instantiated instances of List or System.IComparable<int>.
                    dataTypeInfo.mTypeName = "TSOpenGenericType_Unsupported";
                }
                else
                {
                    // Arguments are described first, recursively, because their rendered text goes
                    // into this type's name.
                    var typeArguments = currentType.GetGenericArguments();
                    dataTypeInfo.mGenericArguments = new TSDataTypeInfo[typeArguments.Length];
                    for (var i = 0; i < typeArguments.Length; ++i)
                    {
                        dataTypeInfo.mGenericArguments[i] = new TSDataTypeInfo();
                        SetDataTypeInfoForType(dataTypeInfo.mGenericArguments[i], typeArguments[i]);
                    }
                    // The definition's FullName marks each generic level with a backtick and its
                    // parameter count. E.g. Alpha.Outer`1+Inner`1 splits into Alpha.Outer, 1+Inner
                    // and 1, giving Alpha.Outer<A>+Inner<B>, where A and B are the two arguments
                    // in order. A nested generic lists the outer type's arguments first, which is
                    // why currentTypeParameterNumber carries across parts.
                    var parts = currentType.GetGenericTypeDefinition().FullName.Split('`');
                    dataTypeInfo.mTypeName = String.Empty;
                    int currentTypeParameterNumber = 0;
                    for (int i = 0; i < parts.Length; ++i)
                    {
                        if (i > 0)
                        {
                            // Reads the leading digits of this part as the parameter count;
                            // whatever follows them, such as +Inner, is copied after the closing
                            // bracket.
                            var indexAfterDigits = 0;
                            if (parts[i].Length > 0)
                            {
                                while (Char.IsDigit(parts[i], indexAfterDigits))
                                {
                                    ++indexAfterDigits;
                                    if (indexAfterDigits >= parts[i].Length)
                                        break;
                                }
                            }
                            int numTypeParametersUsedInPart = System.Convert.ToInt32(parts[i].Substring(0, indexAfterDigits), CultureInfo.InvariantCulture);

                            dataTypeInfo.mTypeName += "<";
                            for (int j = currentTypeParameterNumber;
                                    j < currentTypeParameterNumber + numTypeParametersUsedInPart;)
                            {
                                // Skips positions beyond the available arguments; the loop also
                                // stops once every argument is used.
                                if ((dataTypeInfo.mGenericArguments.Length > j))
                                {
                                    if (j > currentTypeParameterNumber)
                                        dataTypeInfo.mTypeName += ", ";
                                    dataTypeInfo.mTypeName += GetTypeStringForSignature(dataTypeInfo.mGenericArguments[j]);
                                }
                                ++j;
                                if (j >= dataTypeInfo.mGenericArguments.Length)
                                    break;
                            }
                            currentTypeParameterNumber += numTypeParametersUsedInPart;
                            dataTypeInfo.mTypeName += ">";
                            dataTypeInfo.mTypeName += parts[i].Substring(indexAfterDigits);
                        }
                        else
                        {
                            dataTypeInfo.mTypeName += parts[i];
                        }
                    }
                    // Registers the closed generic under the name just built; this call is how
                    // closed generics used by members get into mClasses.
                    RetrieveInfoForExportedType(currentType, dataTypeInfo.mTypeName);
                }
            }
            else
            {
                // Nested types keep the + separator from FullName, e.g. Alpha.Outer+Inner.
                dataTypeInfo.mTypeName = currentType.FullName;
                if (!currentType.IsVisible)
                {
                    // Internal or private types used by members are registered as well, with
                    // mIsInternal set, so their members can be described.
                    RetrieveInfoForExportedType(currentType, dataTypeInfo.mTypeName);
                }
            }
            // The kind comes from the element type, so an Int32 array still reports the Int32
            // kind, and the array shows only through mNumDimensions.
            dataTypeInfo.mTestStandType = TSUtilities.ConvertTypeToTestStandType(currentType);

            // Types from other assemblies get an index into mExternalAssembliesList. Closed
            // generics do not, because they were just registered as classes here and their
            // arguments carry their own indices; they and this assembly's own types get -1.
            if ((currentType.Assembly != mAssembly) && (!currentType.IsGenericType || currentType.ContainsGenericParameters))
            {
                // The core library holding Int32 is added once and its index cached in
                // mBasicTypesAssemblyIdIndex, where a negative value means not added yet, so later
                // basic types skip the map lookup.
                if (currentType.Assembly == typeof(Int32).Assembly)
                {
                    if (mTSAssemblyInfo.mBasicTypesAssemblyIdIndex < 0)
                    {
                        TSAssemblyId externalAssemblyId;
                        if (currentType.Assembly.GlobalAssemblyCache)
                        {
                            externalAssemblyId = new TSAssemblyId(currentType.Assembly.FullName, true);
                        }
                        else
                        {
                            externalAssemblyId = new TSAssemblyId(currentType.Assembly.Location, false);
                        }
                        mTSAssemblyInfo.mExternalAssembliesList.Add(externalAssemblyId);
                        mTSAssemblyInfo.mBasicTypesAssemblyIdIndex = mTSAssemblyInfo.mExternalAssembliesList.Count - 1;
                        mTSAssemblyInfo.mExternalAssembliesMap.Add(externalAssemblyId.GetKey(), mTSAssemblyInfo.mBasicTypesAssemblyIdIndex);

                        AddDependentAssemblyFileDateTimeUtcIfNeeded(currentType.Assembly);
                    }
                    dataTypeInfo.mExternalAssemblyIdIndex = mTSAssemblyInfo.mBasicTypesAssemblyIdIndex;
                }
                else
                {
                    TSAssemblyId externalAssemblyId;
                    if (currentType.Assembly.GlobalAssemblyCache)
                    {
                        externalAssemblyId = new TSAssemblyId(currentType.Assembly.FullName, true);
                    }
                    else
                    {
                        externalAssemblyId = new TSAssemblyId(currentType.Assembly.Location, false);
                    }

                    // The map, keyed by TSAssemblyId.GetKey, keeps one list entry per assembly; a
                    // new assembly is appended and its index recorded in both.
                    if (!mTSAssemblyInfo.mExternalAssembliesMap.TryGetValue(externalAssemblyId.GetKey(), out dataTypeInfo.mExternalAssemblyIdIndex))
                    {
                        mTSAssemblyInfo.mExternalAssembliesList.Add(externalAssemblyId);
                        dataTypeInfo.mExternalAssemblyIdIndex = mTSAssemblyInfo.mExternalAssembliesList.Count - 1;
                        mTSAssemblyInfo.mExternalAssembliesMap.Add(externalAssemblyId.GetKey(), dataTypeInfo.mExternalAssemblyIdIndex);

                        AddDependentAssemblyFileDateTimeUtcIfNeeded(currentType.Assembly);
                    }
                }
            }
            else
            {
                dataTypeInfo.mExternalAssemblyIdIndex = -1;
            }
        }

        /// <summary>
        /// Turns one field into a Get entry and, when allowed, a Set entry, and adds them to list.
        /// A null tsClassInfo means struct-definition use: both entries are always made and get
        /// consecutive order numbers from currentOrderNumber. For a class, const and readonly
        /// fields get only the Get entry.
        /// </summary>
        private void AddFieldInfoToList(TSClassInfo tsClassInfo, SortedList<string, TSMemberInfo> list, Type classType, FieldInfo fieldInfo, ref int currentOrderNumber)
        {
            bool isNonPropMember = tsClassInfo == null;
            TSMemberInfo currentMemberInfo;

            // Declaring assembly, distance and help ID are worked out once and shared by both
            // entries.
            TSAssemblyId declaringAssemblyId = GetDeclaringAssemblyIdIfDifferentFromClass(classType, fieldInfo);
            int baseClassDistance = ComputeBaseClassDistance(classType, fieldInfo);
            string helpStringMemberName = DetermineMemberHelpStringMemberName(fieldInfo);

            currentMemberInfo = new TSMemberInfo();
            if (mForRuntimeUse)
            {
                currentMemberInfo.mMemberInfo = fieldInfo;
            }
            currentMemberInfo.mMetadataToken = fieldInfo.MetadataToken;
            currentMemberInfo.mDeclaringAssemblyId = declaringAssemblyId;
            currentMemberInfo.mMemberType = TSDotNetMemberTypes.GetField;
            currentMemberInfo.mName = fieldInfo.Name;
            currentMemberInfo.mIsStatic = fieldInfo.IsStatic;
            currentMemberInfo.mBaseClassDistance = baseClassDistance;
            currentMemberInfo.mHelpStringMemberName = helpStringMemberName;
            currentMemberInfo.mHelpString = null;
            currentMemberInfo.mReturnValue = new TSReturnValueInfo();
            currentMemberInfo.mReturnValue.mHelpString = null;
            // Stays Int32 when the field's type lives in an assembly that cannot be loaded, so a
            // data type can still be filled; the entry is then flagged and its name suffixed.
            Type fieldType = typeof(int);
            try
            {
                fieldType = fieldInfo.FieldType;
            }
            catch (FileNotFoundException fnfe)    // .NET 4.0 throws this; FileLoadException thrown in .NET 3.5.
            {
                currentMemberInfo.mUnloadableAssemblyFromWhichATypeIsRequired = fnfe.FileName;
                mTSAssemblyInfo.mClassesHaveMembersWithUnloadableTypes = true;
            }
            SetDataTypeInfoForType(currentMemberInfo.mReturnValue, fieldType);
            if (currentMemberInfo.mUnloadableAssemblyFromWhichATypeIsRequired != null)
            {
                // The name changes before the signature is built, so the suffix becomes part of
                // the key, e.g. "Foo {Requires Unloadable Type} - Get".
                currentMemberInfo.mName += " {Requires Unloadable Type}";
            }

            GenerateAndSetSignatureAndPrototypeString(currentMemberInfo);

            if (isNonPropMember)
            {
                // Get takes n and the Set below takes n+1, so sorting by order number restores
                // declaration order with Get first.
                currentMemberInfo.mOrderNumber = currentOrderNumber;
                currentOrderNumber++;
            }

            AddMemberToListIfNotHidden(tsClassInfo, list, currentMemberInfo);

            // IsLiteral means const and IsInitOnly means readonly; struct layouts still get a Set
            // entry for such fields.
            if (isNonPropMember || !(fieldInfo.IsLiteral || fieldInfo.IsInitOnly))
            {
                currentMemberInfo = new TSMemberInfo();
                if (mForRuntimeUse)
                {
                    currentMemberInfo.mMemberInfo = fieldInfo;
                }
                currentMemberInfo.mMetadataToken = fieldInfo.MetadataToken;
                currentMemberInfo.mDeclaringAssemblyId = declaringAssemblyId;
                currentMemberInfo.mMemberType = TSDotNetMemberTypes.SetField;
                currentMemberInfo.mName = fieldInfo.Name;
                currentMemberInfo.mIsStatic = fieldInfo.IsStatic;
                currentMemberInfo.mBaseClassDistance = baseClassDistance;
                currentMemberInfo.mHelpStringMemberName = helpStringMemberName;
                currentMemberInfo.mHelpString = null;
                currentMemberInfo.mReturnValue = null;
                fieldType = typeof(int);
                try
                {
                    fieldType = fieldInfo.FieldType;
                }
                catch (FileNotFoundException fnfe)    // .NET 4.0 throws this; FileLoadException thrown in .NET 3.5.
                {
                    currentMemberInfo.mUnloadableAssemblyFromWhichATypeIsRequired = fnfe.FileName;
                    mTSAssemblyInfo.mClassesHaveMembersWithUnloadableTypes = true;
                }
                // The value being written is the only parameter, so the signature gets no index
                // brackets and the value's type leads the prototype.
                currentMemberInfo.mParameters.Add(CreateTSParameterInfoForFieldOrPropertyValue(fieldType));
                if (currentMemberInfo.mUnloadableAssemblyFromWhichATypeIsRequired != null)
                {
                    currentMemberInfo.mName += " {Requires Unloadable Type}";
                }

                GenerateAndSetSignatureAndPrototypeString(currentMemberInfo);

                if (isNonPropMember)
                {
                    currentMemberInfo.mOrderNumber = currentOrderNumber;
                    currentOrderNumber++;
                }

                AddMemberToListIfNotHidden(tsClassInfo, list, currentMemberInfo);
            }
        }

        /// <summary>
        /// Adds the Get and Set entries of one property to the class, each under the distance rule
        /// of AddMemberToListIfNotHidden.
        /// </summary>
        private void AddPropertyInfoToClass(TSClassInfo tsClassInfo, Type classType, PropertyInfo propertyInfo)
        {
            foreach (var currentMemberInfo in CreatePropertyTSMemberInfos(classType, propertyInfo))
            {
                AddMemberToListIfNotHidden(tsClassInfo, tsClassInfo.mMembers, currentMemberInfo);
            }
        }

        /// <summary>
        /// Makes up to two entries for a property, one per public accessor. The getter's result
        /// goes into mReturnValue, the setter's value becomes parameter 0, and index parameters
        /// follow in both. A property whose setter is not public gets only a Get entry.
        /// </summary>
        private List<TSMemberInfo> CreatePropertyTSMemberInfos(Type classType, PropertyInfo propertyInfo)
        {
            TSMemberInfo currentMemberInfo;
            List<TSMemberInfo> result = new List<TSMemberInfo>();

            int baseClassDistance = ComputeBaseClassDistance(classType, propertyInfo);
            string helpStringMemberName = DetermineMemberHelpStringMemberName(propertyInfo);

            var getMethod = propertyInfo.GetGetMethod();
            var setMethod = propertyInfo.GetSetMethod();
            var methodInfos = new List<MethodInfo>(2);
            if (getMethod != null)
                methodInfos.Add(getMethod);
            if (setMethod != null)
                methodInfos.Add(setMethod);

            foreach (var methodInfo in methodInfos)
            {
                // Compares by reference with the getter; the setter is never the same object.
                bool isGetMethod = methodInfo == getMethod;

                currentMemberInfo = new TSMemberInfo();
                if (mForRuntimeUse)
                {
                    currentMemberInfo.mMemberInfo = propertyInfo;
                }
                // The token is the accessor's, while mMemberInfo holds the PropertyInfo.
                currentMemberInfo.mMetadataToken = methodInfo.MetadataToken;
                currentMemberInfo.mDeclaringAssemblyId = GetDeclaringAssemblyIdIfDifferentFromClass(classType, methodInfo);
                currentMemberInfo.mMemberType = isGetMethod ? TSDotNetMemberTypes.GetProperty : TSDotNetMemberTypes.SetProperty;
                currentMemberInfo.mName = propertyInfo.Name;
                currentMemberInfo.mIsStatic = methodInfo.IsStatic;
                currentMemberInfo.mBaseClassDistance = baseClassDistance;
                currentMemberInfo.mHelpStringMemberName = helpStringMemberName;
                currentMemberInfo.mHelpString = null;
                if (isGetMethod)
                {
                    currentMemberInfo.mReturnValue = new TSReturnValueInfo();
                    currentMemberInfo.mReturnValue.mHelpString = null;
                }
                else
                {
                    currentMemberInfo.mReturnValue = null;
                }

                // Stays Int32 when the property's type cannot be loaded, as for fields.
                Type propertyType = typeof(int);
                try
                {
                    propertyType = propertyInfo.PropertyType;
                }
                catch (FileNotFoundException fnfe)    // .NET 4.0 throws this; FileLoadException thrown in .NET 3.5.
                {
                    currentMemberInfo.mUnloadableAssemblyFromWhichATypeIsRequired = fnfe.FileName;
                    mTSAssemblyInfo.mClassesHaveMembersWithUnloadableTypes = true;
                }

                // The value parameter must come before the index parameters, because
                // GenerateAndSetSignatureAndPrototypeString treats parameter 0 of a Set entry as
                // the value and the rest as indices.
                if (isGetMethod)
                {
                    SetDataTypeInfoForType(currentMemberInfo.mReturnValue, propertyType);
                }
                else
                {
                    currentMemberInfo.mParameters.Add(CreateTSParameterInfoForFieldOrPropertyValue(propertyType));
                }

                // Index parameters are skipped once a type is known to be unloadable, so only the
                // first failing assembly is recorded.
                if (currentMemberInfo.mUnloadableAssemblyFromWhichATypeIsRequired == null)
                {
                    try
                    {
                        foreach (var parameterInfo in propertyInfo.GetIndexParameters())
                        {
                            currentMemberInfo.mParameters.Add(CreateTSParameterInfo(parameterInfo));
                        }
                    }
                    catch (FileNotFoundException fnfe)    // .NET 4.0 throws this; FileLoadException thrown in .NET 3.5.
                    {
                        currentMemberInfo.mUnloadableAssemblyFromWhichATypeIsRequired = fnfe.FileName;
                        mTSAssemblyInfo.mClassesHaveMembersWithUnloadableTypes = true;
                    }
                }

                if (currentMemberInfo.mUnloadableAssemblyFromWhichATypeIsRequired != null)
                {
                    currentMemberInfo.mName += " {Requires Unloadable Type}";
                }

                GenerateAndSetSignatureAndPrototypeString(currentMemberInfo);

                result.Add(currentMemberInfo);
            }

            return result;
        }

        /// <summary>
        /// Copies a reflected parameter. Optional parameters get a default text, either the
        /// default's ToString or kMissing when the default is null; required parameters get null.
        /// </summary>
        private TSParameterInfo CreateTSParameterInfo(ParameterInfo parameterInfo)
        {
            TSParameterInfo tsParameterInfo = new TSParameterInfo();

            tsParameterInfo.mName = parameterInfo.Name;
            tsParameterInfo.mHelpString = null;
            if (parameterInfo.IsOptional)
            {
                if (parameterInfo.DefaultValue != null)
                {
                    tsParameterInfo.mDefaultValue = parameterInfo.DefaultValue.ToString();
                }
                else
                {
                    tsParameterInfo.mDefaultValue = kMissing;
                }
            }
            else
            {
                tsParameterInfo.mDefaultValue = null;
            }
            // Parameters marked Out without In, as C# out parameters are, become out-only; ref
            // parameters carry neither flag and do not.
            tsParameterInfo.mIsOutOnly = (parameterInfo.IsOut) && (!parameterInfo.IsIn);
            tsParameterInfo.mIsLcid = parameterInfo.IsLcid;
            tsParameterInfo.mIsOptional = parameterInfo.IsOptional;
            // ParameterType includes the by-ref wrapper for ref and out parameters, which
            // SetDataTypeInfoForType records as mIsByRef.
            SetDataTypeInfoForType(tsParameterInfo, parameterInfo.ParameterType);

            return tsParameterInfo;
        }

        /// <summary>
        /// Builds the value parameter for field and property setters; its name comes from
        /// GetRString.
        /// </summary>
        private TSParameterInfo CreateTSParameterInfoForFieldOrPropertyValue(Type fieldOrPropertyDataType)
        {
            TSParameterInfo tsParameterInfo = new TSParameterInfo();

            tsParameterInfo.mName = ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "VALUE_PARAM_NAME");
            tsParameterInfo.mHelpString = null;
            tsParameterInfo.mDefaultValue = null;
            tsParameterInfo.mIsOutOnly = false;
            tsParameterInfo.mIsLcid = false;
            tsParameterInfo.mIsOptional = false;
            SetDataTypeInfoForType(tsParameterInfo, fieldOrPropertyDataType);

            return tsParameterInfo;
        }

        /// <summary>
        /// Returns the XML documentation ID, "T:" plus the display name, or empty when no help file
        /// was found.
        /// </summary>
        private string DetermineClassHelpStringMemberName(Type classType)
        {
            string result;
            if (string.IsNullOrEmpty(mTSAssemblyInfo.mHelpFilePath))
            {
                result = string.Empty;
            }
            else
            {
                result = "T:" + Module1.GetTypeDisplayName(classType);
            }
            return result;
        }

        /// <summary>
        /// Builds the XML documentation ID of a member: an M:, F: or P: prefix, the declaring
        /// type's display name, the member name (#ctor for constructors) and, for methods and
        /// indexers, the parameter list from BuildParameterSignature. The result is empty when
        /// there is no help file, for other member kinds, or when a type cannot be loaded.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private string DetermineMemberHelpStringMemberName(MemberInfo memberInfo)
        {
            string result;
            if (string.IsNullOrEmpty(mTSAssemblyInfo.mHelpFilePath))
            {
                result = string.Empty;
            }
            else
            {
                result = string.Empty;
                try
                {
                    string memberCode;
                    switch (memberInfo.MemberType)
                    {
                        case MemberTypes.Constructor:
                        case MemberTypes.Method:
                            var methodBase = memberInfo as MethodBase;
                            var methodInfo = methodBase as MethodInfo;
                            string methodName;
                            if (methodBase.IsConstructor)
                                methodName = "#ctor";
                            else
                                methodName = methodBase.Name;
                            memberCode = Module1.GetTypeDisplayName(methodBase.DeclaringType) + "." + methodName + Module1.BuildParameterSignature(methodBase.GetParameters());

                            if (methodInfo != null)
                            {
                                if (methodInfo.Name == "op_Implicit" || methodInfo.Name == "op_Explicit")
                                {
                                    // op_Implicit and op_Explicit overloads can differ only by
                                    // return type, so the ID adds ~ and the return type's full
                                    // name.
                                    memberCode += "~" + methodInfo.ReturnType.FullName;
                                }
                            }

                            result = "M:" + memberCode;
                            break;

                        case MemberTypes.Field:
                            var fieldInfo = memberInfo as FieldInfo;
                            memberCode = Module1.GetTypeDisplayName(fieldInfo.DeclaringType) + "." + fieldInfo.Name;
                            result = "F:" + memberCode;
                            break;

                        case MemberTypes.Property:
                            var propertyInfo = memberInfo as PropertyInfo;
                            memberCode = Module1.GetTypeDisplayName(propertyInfo.DeclaringType) + "." + propertyInfo.Name + Module1.BuildParameterSignature(propertyInfo.GetIndexParameters());
                            result = "P:" + memberCode;
                            break;

                        case MemberTypes.All:
                        case MemberTypes.Custom:
                        case MemberTypes.Event:
                        case MemberTypes.NestedType:
                        case MemberTypes.TypeInfo:
                            break;
                    }
                }
                catch (FileNotFoundException)
                {
                    // Occurs if FileLoadException is still being treated as FileNotFoundException in 4.0.
                }
            }

            return result;
        }

        /// <summary>
        /// Sets mSignature, the member-list key, and mPrototypeString, which puts the result type
        /// in front. Methods, constructors and synthetic entries use Name(T1, T2); fields and
        /// properties use Name, an optional [indices] part and " - Get" or " - Set". E.g. an Item
        /// indexer with an Int32 index gives "Item [Int32] - Get" and "Item [Int32] - Set";
        /// Add(Int32, Int32) returning Int32 gives the prototype "Int32 Add(Int32, Int32)".
        /// </summary>
        private void GenerateAndSetSignatureAndPrototypeString(TSMemberInfo tsMemberInfo)
        {
            tsMemberInfo.mSignature = tsMemberInfo.mName;
            string returnValueString = String.Empty;

            switch (tsMemberInfo.mMemberType)
            {
                case TSDotNetMemberTypes.Constructor:
                case TSDotNetMemberTypes.CreateRemote:
                case TSDotNetMemberTypes.UseExisting:
                case TSDotNetMemberTypes.Method:
                    tsMemberInfo.mSignature += "(";
                    for (int i = 0; i < tsMemberInfo.mParameters.Count; ++i)
                    {
                        if (i > 0)
                            tsMemberInfo.mSignature += ", ";
                        tsMemberInfo.mSignature += GetTypeStringForSignature(tsMemberInfo.mParameters[i]);
                    }
                    tsMemberInfo.mSignature += ")";
                    // tsMemberInfo->mReturnValue will be null for self-registered DotNetSourceHostAdapter methods like
                    // Use Existing Object.
                    var returnValue = tsMemberInfo.mReturnValue;
                    // Void methods leave mReturnValue null in
                    // CreateMethodOrConstructorTSMemberInfo, so their prototypes also start with
                    // Void.
                    if (returnValue != null)
                    {
                        returnValueString = GetTypeStringForSignature(returnValue) + " ";
                    }
                    else
                    {
                        returnValueString = "Void" + " ";
                    }
                    break;

                case TSDotNetMemberTypes.GetProperty:
                case TSDotNetMemberTypes.SetProperty:
                case TSDotNetMemberTypes.GetField:
                case TSDotNetMemberTypes.SetField:
                    bool hasSetValueParameter = tsMemberInfo.mMemberType == TSDotNetMemberTypes.SetProperty || tsMemberInfo.mMemberType == TSDotNetMemberTypes.SetField;

                    // Set entries carry the value as parameter 0, so index parameters start at 1;
                    // Get entries hold only indices.
                    int parameterOffset = (hasSetValueParameter ? 1 : 0);
                    if (tsMemberInfo.mParameters.Count > parameterOffset)
                    {
                        tsMemberInfo.mSignature += " [";
                        for (int i = parameterOffset; i < tsMemberInfo.mParameters.Count; ++i)
                        {
                            if (i > parameterOffset)
                            {
                                tsMemberInfo.mSignature += ", ";
                            }
                            tsMemberInfo.mSignature += GetTypeStringForSignature(tsMemberInfo.mParameters[i]);
                        }
                        tsMemberInfo.mSignature += "]";
                    }
                    if (hasSetValueParameter)
                        tsMemberInfo.mSignature += " - Set";
                    else
                        tsMemberInfo.mSignature += " - Get";
                    TSDataTypeInfo dataTypeInfo;
                    if (hasSetValueParameter)
                    {
                        dataTypeInfo = tsMemberInfo.mParameters[0];
                    }
                    else
                    {
                        dataTypeInfo = tsMemberInfo.mReturnValue;
                    }
                    // The field's or property's own type leads the prototype: the value parameter
                    // for Set, the return value for Get.
                    returnValueString = GetTypeStringForSignature(dataTypeInfo) + " ";
                    break;
            }
            tsMemberInfo.mPrototypeString = returnValueString + tsMemberInfo.mSignature;
        }

        /// <summary>
        /// Fills tsClassInfo.mMembers. Interfaces take their members from
        /// GetAllMembersForInterface; other types add public instance constructors, then public
        /// instance and static methods, fields and properties, with FlattenHierarchy bringing in
        /// the public static members of base classes. A tie in AddMemberToListIfNotHidden keeps the
        /// first entry, so this order decides which member wins when two share a signature at the
        /// same distance.
        /// </summary>
        private void SetAllMembersForType(Type currentType, TSClassInfo tsClassInfo, string typeNameForFullySpecifiedGenericType)
        {
            if (currentType.IsInterface)
            {
                var allMembersList = GetAllMembersForInterface(currentType);
                foreach (var memberInfo in allMembersList.Values)
                {
                    AddMemberToListIfNotHidden(tsClassInfo, tsClassInfo.mMembers, memberInfo);
                }
            }
            else
            {
                var membersList = new List<MemberInfo>();
                membersList.AddRange(currentType.GetConstructors(BindingFlags.Instance | BindingFlags.Public));
                membersList.AddRange(currentType.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy));
                foreach (var memberInfo in membersList)
                {
                    var methodInfo = memberInfo as MethodBase;
                    // Null for property accessors and generic methods, which are not listed as
                    // methods.
                    var currentMemberInfo = CreateMethodOrConstructorTSMemberInfo(currentType, methodInfo, typeNameForFullySpecifiedGenericType);
                    if (currentMemberInfo != null)
                    {
                        AddMemberToListIfNotHidden(tsClassInfo, tsClassInfo.mMembers, currentMemberInfo);
                    }
                }

                // Class fields get no order numbers; the counter is passed only because
                // AddFieldInfoToList takes it by reference.
                int currentFieldOrderNumber = 0;
                var fieldInfos = currentType.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                for (var i = 0; i < fieldInfos.Length; ++i)
                {
                    AddFieldInfoToList(tsClassInfo, tsClassInfo.mMembers, currentType, fieldInfos[i], ref currentFieldOrderNumber);
                }

                // Properties come last, so a field and a property sharing a name at the same
                // distance leave the field's "Name - Get" entry in place.
                var propertyInfos = currentType.GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                for (var i = 0; i < propertyInfos.Length; ++i)
                {
                    AddPropertyInfoToClass(tsClassInfo, currentType, propertyInfos[i]);
                }
            }
        }

        /// <summary>
        /// Finds the keys in memberList that clash with member: its own signature and, for a
        /// property, the opposite accessor's key, e.g. "Name - Get" also finds "Name - Set".
        /// Returns zero, one or two keys. The counterpart key is made by cutting the last six
        /// characters, so it relies on property signatures ending in " - Get" or " - Set", as
        /// GenerateAndSetSignatureAndPrototypeString builds them.
        /// </summary>
        private List<string> GetMatchingMemberKeys(Dictionary<string, TSMemberInfo> memberList, TSMemberInfo member)
        {
            var result = new List<string>(2);

            if (memberList.ContainsKey(member.mSignature))
            {
                result.Add(member.mSignature);
            }
            var memberType = member.mMemberType;
            bool isGetProperty = (memberType == TSDotNetMemberTypes.GetProperty);
            bool isSetProperty = (memberType == TSDotNetMemberTypes.SetProperty);
            if (!isGetProperty && !isSetProperty)
            {
                return result;
            }
            string counterpart = isGetProperty ? " - Get" : " - Set";
            string replacement = isGetProperty ? " - Set" : " - Get";
            string counterpartMemberKey = member.mSignature.Remove(member.mSignature.Length - counterpart.Length) + replacement;
            if (memberList.ContainsKey(counterpartMemberKey))
            {
                result.Add(counterpartMemberKey);
            }
            return result;
        }

        /// <summary>
        /// Builds the entry for a method or constructor, or returns null for get_/set_ special-name
        /// methods, covered as properties, and for generic methods. Other special names, such as
        /// operators, are kept. A constructor's return value is the class type itself; a method
        /// returning void gets no return value.
        /// </summary>
        private TSMemberInfo CreateMethodOrConstructorTSMemberInfo(Type classType, MethodBase methodBase, string typeNameForFullySpecifiedGenericType)
        {
            if (methodBase.IsSpecialName)
            {
                if (methodBase.Name.StartsWith("set_", StringComparison.Ordinal) || methodBase.Name.StartsWith("get_", StringComparison.Ordinal))
                {
                    return null;
                }
            }

            if (methodBase.IsGenericMethod)
            {
                // .NET Adapter does not support generic methods at this time.
                return null;
            }

            TSMemberInfo result = new TSMemberInfo();

            if (mForRuntimeUse)
            {
                result.mMemberInfo = methodBase;
            }
            result.mMetadataToken = methodBase.MetadataToken;
            result.mDeclaringAssemblyId = GetDeclaringAssemblyIdIfDifferentFromClass(classType, methodBase);
            result.mMemberType = (methodBase.MemberType == MemberTypes.Constructor) ? TSDotNetMemberTypes.Constructor : TSDotNetMemberTypes.Method;
            if (methodBase.IsConstructor)
            {
                bool isFullySpecifiedGeneric = (classType.IsGenericType && !classType.ContainsGenericParameters);
                if (isFullySpecifiedGeneric)
                {
                    result.mName = typeNameForFullySpecifiedGenericType;
                    // Uses the same namespace trimming as the synthetic struct constructor, so
                    // both produce the same signature.
                    if (result.mName.StartsWith(classType.Namespace + ".", StringComparison.Ordinal))
                    {
                        result.mName = result.mName.Substring(classType.Namespace.Length + 1);
                    }
                }
                else
                {
                    result.mName = classType.Name;
                }
                result.mReturnValue = new TSReturnValueInfo();
                result.mReturnValue.mHelpString = null;
                SetDataTypeInfoForType(result.mReturnValue, classType);
            }
            else
            {
                result.mName = methodBase.Name;
                // Defaults to void, so an unloadable return type leaves mReturnValue null and only
                // the name suffix shows the problem.
                Type returnType = typeof(void);
                try
                {
                    returnType = (methodBase as MethodInfo).ReturnType;
                }
                catch (FileNotFoundException fnfe)    // .NET 4.0 throws this; FileLoadException thrown in .NET 3.5.
                {
                    result.mUnloadableAssemblyFromWhichATypeIsRequired = fnfe.FileName;
                    mTSAssemblyInfo.mClassesHaveMembersWithUnloadableTypes = true;
                }
                if (returnType != typeof(void))
                {
                    result.mReturnValue = new TSReturnValueInfo();
                    result.mReturnValue.mHelpString = null;
                    SetDataTypeInfoForType(result.mReturnValue, returnType);
                }
            }
            result.mIsStatic = methodBase.IsStatic;
            result.mBaseClassDistance = ComputeBaseClassDistance(classType, methodBase);
            result.mHelpStringMemberName = DetermineMemberHelpStringMemberName(methodBase);
            result.mHelpString = null;
            result.mIsAmbiguous = false;
            // Parameters are not read once the return type has failed; a failure while reading
            // them keeps any parameters already added.
            if (result.mUnloadableAssemblyFromWhichATypeIsRequired == null)
            {
                try
                {
                    foreach (var parameterInfo in methodBase.GetParameters())
                    {
                        result.mParameters.Add(CreateTSParameterInfo(parameterInfo));
                    }
                }
                catch (FileNotFoundException fnfe)    // .NET 4.0 throws this; FileLoadException thrown in .NET 3.5.
                {
                    result.mUnloadableAssemblyFromWhichATypeIsRequired = fnfe.FileName;
                    mTSAssemblyInfo.mClassesHaveMembersWithUnloadableTypes = true;
                }
            }

            // The suffix is added before the signature is built, so it becomes part of the
            // member-list key.
            if (result.mUnloadableAssemblyFromWhichATypeIsRequired != null)
            {
                result.mName += " {Requires Unloadable Type}";
            }
            GenerateAndSetSignatureAndPrototypeString(result);
            return result;
        }

        /// <summary>
        /// Finds the XML documentation file for an assembly. In order, it tries a .xml beside the
        /// assembly, then the runtime directory when the copy there has the same version. For GAC
        /// assemblies it then tries framework and reference-assembly folders chosen by major and
        /// minor version. For assemblies matching the name prefix and major-version test below, it
        /// tries install folders located through an environment variable. Returns an empty string
        /// when none exists.
        /// </summary>
        private static string DetermineXmlCommentFilePath(Assembly assembly)
        {
            string xmlFilePath = Path.ChangeExtension(assembly.Location, ".xml");
            string mLocationBased = Path.GetFileName(assembly.Location);
            string xmlFilePathBased = Path.GetFileName(xmlFilePath);

            // The runtime directory is used only when AssemblyVersionMatches accepts the
            // same-named assembly found there.
            if ((!File.Exists(xmlFilePath) && AssemblyVersionMatches(assembly, Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), mLocationBased))))
                xmlFilePath = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), xmlFilePathBased);

            AssemblyName assemblyName = assembly.GetName();
            if (!File.Exists(xmlFilePath) && assembly.GlobalAssemblyCache)
            {
                // Major version 2 looks in the v2.0.50727 framework folder under the Windows
                // directory.
                if (2 == assemblyName.Version.Major)
                {
                    xmlFilePath = CheckForFileInDirAndLanguageSubdir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"Microsoft.NET\Framework\v2.0.50727"), xmlFilePathBased);
                }

                string targetingPackFolderPathBase = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Reference Assemblies\Microsoft\Framework");
                // E.g. version 4.5 gives the folder v4.5, searched under .NETFramework, while 3.5
                // gives v3.5 directly under the base.
                string folder = "v" + assemblyName.Version.Major + "." + assemblyName.Version.Minor;

                if (3 == assemblyName.Version.Major)
                {
                    xmlFilePath = CheckForFileInDirAndLanguageSubdir(Path.Combine(targetingPackFolderPathBase, folder), xmlFilePathBased);
                }

                if (4 <= assemblyName.Version.Major)
                {
                    xmlFilePath = CheckForFileInDirAndLanguageSubdir(Path.Combine(targetingPackFolderPathBase, ".NETFramework", folder), xmlFilePathBased);
                }

                // Falls back to the client-profile subfolder for the same version.
                if (!File.Exists(xmlFilePath))
                {
                    xmlFilePath = CheckForFileInDirAndLanguageSubdir(Path.Combine(targetingPackFolderPathBase, ".NETFramework", folder, @"Profile\Client"), xmlFilePathBased);
                }

                if (!File.Exists(xmlFilePath))
                {
                    // Last GAC fallback: the reference-assemblies base under
                    // SpecialFolder.ProgramFiles instead of ProgramFilesX86, without a version
                    // subfolder.
                    xmlFilePath = CheckForFileInDirAndLanguageSubdir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Reference Assemblies\Microsoft\Framework"), xmlFilePathBased);
                }
            }

            if (!File.Exists(xmlFilePath) && assemblyName.Name.StartsWith("NationalInstruments.TestStand", StringComparison.Ordinal) && (assemblyName.Version.Major >= 5))
            {
                // The root is expanded from an environment variable; on dev builds the
                // CurrentVersion folder gains platform and configuration subfolders.
                string rootTsAssembliesPath = Environment.ExpandEnvironmentVariables(@"%TestStand%\API\DotNet\Assemblies");
                string tsAssembliesFileBasedPath = Path.Combine(rootTsAssembliesPath, "CurrentVersion");
                if (ManagedToUnmanagedUtilities.IsDevBuild())
                {
                    tsAssembliesFileBasedPath = Path.Combine(tsAssembliesFileBasedPath, ManagedToUnmanagedUtilities.GetPlatformSubdirectory());
                    tsAssembliesFileBasedPath = Path.Combine(tsAssembliesFileBasedPath, ManagedToUnmanagedUtilities.GetConfigurationSubdirectory());
                }
                string currentVersionLocationBased = Path.Combine(tsAssembliesFileBasedPath, mLocationBased);
                if (AssemblyVersionMatches(assembly, currentVersionLocationBased))
                    xmlFilePath = Path.Combine(tsAssembliesFileBasedPath, xmlFilePathBased);

                if (!File.Exists(xmlFilePath))
                {
                    // Version 5.1.0 gives the folder 5.1 and 5.1.2 gives 5.1.2; the revision part
                    // is never used.
                    string versionFolderName = assemblyName.Version.Major + "." + assemblyName.Version.Minor;
                    if (assemblyName.Version.Build != 0)
                        versionFolderName += ("." + assemblyName.Version.Build);
                    string previousVersionFolderPath = Path.Combine(rootTsAssembliesPath, "PreviousVersion", versionFolderName);
                    string previousVersionLocationBased = Path.Combine(previousVersionFolderPath, mLocationBased);
                    if (AssemblyVersionMatches(assembly, previousVersionLocationBased))
                        xmlFilePath = Path.Combine(previousVersionFolderPath, xmlFilePathBased);
                }
            }

            // Any candidate that does not exist is reported as an empty string.
            if (!File.Exists(xmlFilePath))
            {
                xmlFilePath = string.Empty;
            }

            return xmlFilePath;
        }

        /// <summary>
        /// Returns the leading dot-separated parts that two namespaces share. E.g. Alpha.Beta.Io
        /// and Alpha.Beta.Net give Alpha.Beta, while Alpha.Io and Beta.Io give empty. Parts are
        /// compared whole, so Alpha.Be and Alpha.Beta give only Alpha. A null or empty input gives
        /// empty.
        /// </summary>
        private static string DetermineCommonNamespace(string namespace1, string namespace2)
        {
            string result = String.Empty;
            if (!string.IsNullOrEmpty(namespace1) && !string.IsNullOrEmpty(namespace2))
            {
                int shortestLength;

                char[] separators = { '.' };
                string[] parsedNamespace1 = namespace1.Split(separators);
                string[] parsedNamespace2 = namespace2.Split(separators);

                shortestLength = Math.Min(parsedNamespace1.Length, parsedNamespace2.Length);

                int i = 0;
                for (; i < shortestLength; i++)
                {
                    if (parsedNamespace1[i] != parsedNamespace2[i])
                        break;
                }

                if (i > 0)
                {
                    result = String.Join(".", parsedNamespace1, 0, i);
                }
            }

            return result;
        }

        /// <summary>
        /// Use this for all returned MethodInfo and FieldInfo; don't use it for types
        /// of method parameters or field values.
        /// </summary>
        private static TSAssemblyId GetDeclaringAssemblyIdIfDifferentFromClass(Type classType, MemberInfo memberInfo)
        {
            // Null when the member is declared on classType itself or on a type in the same
            // assembly; otherwise the declaring type's assembly id, by full name if it is in the
            // GAC and by location if not. Metadata tokens are scoped to their module, so an
            // inherited member's token only has meaning together with this assembly.
            TSAssemblyId result = null;
            if ((memberInfo.DeclaringType != classType) && (memberInfo.DeclaringType.Assembly != classType.Assembly))
            {
                if (memberInfo.DeclaringType.Assembly.GlobalAssemblyCache)
                {
                    result = new TSAssemblyId(memberInfo.DeclaringType.Assembly.FullName, true);
                }
                else
                {
                    result = new TSAssemblyId(memberInfo.DeclaringType.Assembly.Location, false);
                }
            }
            return result;
        }

        private static int ComputeBaseClassDistance(Type classType, MemberInfo memberInfo)
        {
            int result;
            // Counts the steps up the base-class chain from classType to the member's declaring
            // type: 0 when declared on the class, 1 for its direct base, and so on. Interfaces
            // always give 0. If the chain ends without a match, the result is Int32.MaxValue, so
            // such a member loses every signature clash.
            Type memberType = memberInfo.DeclaringType;
            if (classType.IsInterface)
            {
                return 0;
            }
            Type memberClassType = classType;
            result = 0;
            if (classType != null)
            {
                while (memberType != memberClassType)
                {
                    result++;
                    memberClassType = memberClassType.BaseType;
                    if (memberClassType == null) break;
                }
            }

            result = (memberType == memberClassType) ? result : Int32.MaxValue;
            return result;
        }

        /// <summary>
        /// Looks for the file in dir, then in a subfolder named by the current culture's two-letter
        /// language code, e.g. de; returns empty when neither exists.
        /// </summary>
        private static string CheckForFileInDirAndLanguageSubdir(string dir, string xmlFileName)
        {
            string xmlFilePath = Path.Combine(dir, xmlFileName);
            if (!File.Exists(xmlFilePath))
            {
                xmlFilePath = Path.Combine(dir, CultureInfo.CurrentCulture.TwoLetterISOLanguageName, xmlFileName);
            }

            if (!File.Exists(xmlFilePath))
            {
                xmlFilePath = string.Empty;
            }

            return xmlFilePath;
        }

        #region Constants

        /// <summary>
        /// Default text given to optional parameters whose default value is null.
        /// </summary>
        private const string kMissing = "Nothing";

        #endregion
        #endregion
    }
}
