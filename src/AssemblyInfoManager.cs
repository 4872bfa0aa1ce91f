/*
 * Caches metadata about .NET assemblies and gives it to unmanaged callers as IntPtr values that
 * wrap GCHandles to the cached objects. A lookup first checks a cache of recent load failures and
 * then the cache of loaded assemblies, both under a lock on this object. On a miss it releases the
 * lock while a TSMetaDataRetriever, created inside a separate app domain, reads the metadata, and
 * then stores the result unless another thread stored one first. The first time an assembly's
 * handle is requested, the assemblies it refers to are loaded on a thread pool thread that shares
 * one app domain holder across them. Each handle returned here stays allocated until it is passed
 * to FreeObjectHandle.
 */
using System;
using System.Collections.Generic;

using msclr;  // for the lock class

namespace DotNetAdapterManagedSupport
{
    /// <summary>
    /// Derives from MarshalByRefObject so that other app domains reach the single instance through
    /// a proxy rather than through a copy; InitializeSingleton lets them install that proxy as
    /// their own manager.
    /// </summary>
    public class AssemblyInfoManager : MarshalByRefObject
    {
        /// <summary>
        /// Friendly name given to every app domain that GetAssemblyInfo creates for reading
        /// metadata, whether per call or shared by a prefetch run.
        /// </summary>
        private const string kConfigurationAppDomainFriendlyName = "TestStandDotNetAdapterConfigurationAppDomain";

        [System.Security.Permissions.SecurityPermissionAttribute(
              System.Security.Permissions.SecurityAction.Demand,
              Flags=System.Security.Permissions.SecurityPermissionFlag.Infrastructure)]
        public override Object InitializeLifetimeService()
        {
            // Setting InitialLeaseTime to zero while the lease is still in its initial state gives
            // the remoting lease an unlimited lifetime, so a proxy held by another app domain does
            // not stop working after the default lease period.
            System.Runtime.Remoting.Lifetime.ILease lease = (System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();

            if (lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial)
            {
                lease.InitialLeaseTime = new TimeSpan(0);
            }

            return lease;
        }

        /// <summary>
        /// A non-null argument, such as a proxy to a manager in another app domain, makes this
        /// domain share that manager's caches; null creates a fresh, empty manager. Calling it
        /// again replaces the current instance, and nothing here is locked.
        /// </summary>
        public static void InitializeSingleton(AssemblyInfoManager existingAssemblyInfoManager)
        {
            if (existingAssemblyInfoManager != null)
            {
                AssemblyInfoManager.gAssemblyInfoManager = existingAssemblyInfoManager;
            }
            else
            {
                AssemblyInfoManager.gAssemblyInfoManager = new AssemblyInfoManager();
            }
        }

        /// <summary>
        /// Returns null until InitializeSingleton has been called in this app domain.
        /// </summary>
        public static AssemblyInfoManager GetManager()
        {
            return AssemblyInfoManager.gAssemblyInfoManager;
        }

        public static void IncrementUnloadAllModulesCount()
        {
            ManagedToUnmanagedUtilities.IncrementUnloadAllModulesCount();
        }

        /// <summary>
        /// GetAssemblyInfo passes this count to TSAssemblyInfo.InfoIsOutOfDate, so raising it
        /// through IncrementUnloadAllModulesCount affects whether cached entries are reused.
        /// </summary>
        public static int GetUnloadAllModulesCount()
        {
            return ManagedToUnmanagedUtilities.GetUnloadAllModulesCount();
        }

        /// <summary>
        /// Loads or reuses the cached info, queues a background load of its referenced assemblies
        /// the first time, and returns a newly allocated handle that the caller must release with
        /// FreeObjectHandle.
        /// </summary>
        public IntPtr GetAssemblyInfoAsIntPtr(TSAssemblyId assemblyId)
        {
            TSAssemblyInfo assemblyInfo = GetAssemblyInfo_CallFromMetaDataAppDomainOnly(assemblyId);

            // Read the assemblies that this one refers to in the background, once.
            using (@lock lock1 = new @lock(this))
            {
                // The flag is tested and set under the lock, so concurrent callers for the same
                // info object queue only one prefetch work item.
                if (!assemblyInfo.mExternalAssemblyInfoPrefetchingDone)
                {
                    assemblyInfo.mExternalAssemblyInfoPrefetchingDone = true;
                    // The arguments object carries this manager so the static thread procedure can
                    // call back into the instance, and it holds the shared app domain holder and
                    // retriever that the prefetch run creates.
                    System.Threading.ThreadPool.QueueUserWorkItem(PrefetchExternalAssemblyInfoThreadProc, new PrefetchExternalAssemblyInfoArguments(assemblyInfo, this));
                }
            }

            // Each call allocates a separate handle, even for an info object that was already
            // returned, so every returned value needs its own FreeObjectHandle call.
            return System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(assemblyInfo));
        }

        public void AssemblyInfo_LoadAllHelpStringsIfNeeded(IntPtr assemblyInfo)
        {
            TSAssemblyInfo thisAssemblyInfo = GetAssemblyInfo(assemblyInfo);

            thisAssemblyInfo.LoadAllHelpStringsIfNeeded();
        }

        public string AssemblyInfo_GetFullName(IntPtr assemblyInfo)
        {
            TSAssemblyInfo thisAssemblyInfo = GetAssemblyInfo(assemblyInfo);

            return thisAssemblyInfo.mFullName;
        }
        public string AssemblyInfo_GetFilePath(IntPtr assemblyInfo)
        {
            TSAssemblyInfo thisAssemblyInfo = GetAssemblyInfo(assemblyInfo);

            return thisAssemblyInfo.mFilePath;
        }
        public string AssemblyInfo_GetHelpFilePath(IntPtr assemblyInfo)
        {
            TSAssemblyInfo thisAssemblyInfo = GetAssemblyInfo(assemblyInfo);

            return thisAssemblyInfo.mHelpFilePath;
        }
        public string AssemblyInfo_GetCommonClassNamespace(IntPtr assemblyInfo)
        {
            return GetAssemblyInfo(assemblyInfo).mCommonClassNamespace;
        }
        /// <summary>
        /// The flag is marshalled as one byte. When the lookup returns null, IntPtr.Zero is
        /// returned and no handle is allocated; with the flag set, a missing class is left to
        /// GetClassInfoByName to report.
        /// </summary>
        public IntPtr AssemblyInfo_GetClassInfoByName(IntPtr assemblyInfo, string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] Boolean throwExceptionIfNotFound)
        {
            TSClassInfo classInfo = GetAssemblyInfo(assemblyInfo).GetClassInfoByName(name, throwExceptionIfNotFound);

            if (classInfo != null)
                return System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(classInfo));
            else
                return IntPtr.Zero;
        }
        public IntPtr AssemblyInfo_GetEnumInfoByName(IntPtr assemblyInfo, string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] Boolean throwExceptionIfNotFound)
        {
            TSEnumInfo enumInfo = GetAssemblyInfo(assemblyInfo).GetEnumInfoByName(name, throwExceptionIfNotFound);

            if (enumInfo != null)
                return System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(enumInfo));
            else
                return IntPtr.Zero;
        }
        public IntPtr AssemblyInfo_GetStructDefInfoByName(IntPtr assemblyInfo, string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] Boolean throwExceptionIfNotFound)
        {
            TSStructDefInfo structDefInfo = GetAssemblyInfo(assemblyInfo).GetStructDefInfoByName(name, throwExceptionIfNotFound);

            if (structDefInfo != null)
                return System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(structDefInfo));
            else
                return IntPtr.Zero;
        }
        /// <summary>
        /// The index selects an entry in the assembly's list of referenced assemblies, for example
        /// a value from DataTypeInfo_GetExternalAssemblyIdIndex.
        /// </summary>
        public TSAssemblyId AssemblyInfo_GetExternalAssemblyId(IntPtr assemblyInfo, Int32 index)
        {
            return GetAssemblyInfo(assemblyInfo).GetExternalAssemblyId(index);
        }
        public string AssemblyInfo_GetUniqueIdOfAssemblyInfo(IntPtr assemblyInfo)
        {
            TSAssemblyInfo thisAssemblyInfo = GetAssemblyInfo(assemblyInfo);

            return thisAssemblyInfo.mUniqueIdOfAssemblyInfo;
        }


        public void ClassInfo_LoadHelpStringsIfNeeded(IntPtr classInfo)
        {
            TSClassInfo thisClassInfo = GetTSClassInfo(classInfo);

            thisClassInfo.LoadHelpStringsIfNeeded();
        }
        public TSDotNetClassTypes ClassInfo_GetClassType(IntPtr classInfo)
        {
            return GetTSClassInfo(classInfo).mClassType;
        }
        public string ClassInfo_GetName(IntPtr classInfo)
        {
            return GetTSClassInfo(classInfo).mName;
        }
        public string ClassInfo_GetHelpString(IntPtr classInfo)
        {
            return GetTSClassInfo(classInfo).mHelpString;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public Boolean ClassInfo_HasConstructors(IntPtr classInfo)
        {
            return GetTSClassInfo(classInfo).mHasConstructors;
        }
        /// <summary>
        /// Counts entries in mMembers, which is the collection that ClassInfo_GetNthMemberInfo
        /// indexes, so valid indexes run from 0 to this count minus one.
        /// </summary>
        public Int32 ClassInfo_GetNumMembers(IntPtr classInfo)
        {
            return GetTSClassInfo(classInfo).mMembers.Count;
        }
        public IntPtr ClassInfo_GetNthMemberInfo(IntPtr classInfo, Int32 index)
        {
            // The index is applied to mMembers.Values in that collection's own order, not to
            // mMembersSortedByMemberName.
            return System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(GetTSClassInfo(classInfo).mMembers.Values[index]));
        }
        /// <summary>
        /// Looks the signature up in mMembers; a missing member gives IntPtr.Zero rather than an
        /// exception.
        /// </summary>
        public IntPtr ClassInfo_GetMemberBySignature(IntPtr classInfo, string signature)
        {
            TSMemberInfo memberInfo = TSMemberInfo.GetMemberBySignature(GetTSClassInfo(classInfo).mMembers, signature);

            if (memberInfo != null)
                return System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(memberInfo));
            else
                return IntPtr.Zero;
        }
        public IntPtr ClassInfo_GetMemberByMemberName(IntPtr           classInfo,
                                                      string           memberName,
                                                      ref Boolean      ambiguousMatchDueToOverloads)
        {
            // Name lookup uses the collection sorted by member name, and GetMemberByMemberName
            // writes ambiguousMatchDueToOverloads back through the ref parameter.
            TSMemberInfo memberInfo = TSMemberInfo.GetMemberByMemberName(GetTSClassInfo(classInfo).mMembersSortedByMemberName,
                                                                         memberName,
                                                                         ref ambiguousMatchDueToOverloads);

            if (memberInfo != null)
                return System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(memberInfo));
            else
                return IntPtr.Zero;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public Boolean ClassInfo_HasInstanceMembers(IntPtr classInfo)
        {
            // True as soon as the class counted at least one instance member.
            return (GetTSClassInfo(classInfo).mInstanceMembersCount > 0) ? true : false;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public Boolean ClassInfo_IsPossiblyMemberWithUnloadableType(IntPtr classInfo, string memberName, ref string unloadableAssemblyName)
        {
            return GetTSClassInfo(classInfo).IsPossiblyMemberWithUnloadableType(memberName, ref unloadableAssemblyName);
        }

        public TSDotNetMemberTypes MemberInfo_GetMemberType(IntPtr memberInfo)
        {
            return GetTSMemberInfo(memberInfo).mMemberType;
        }
        public string MemberInfo_GetName(IntPtr memberInfo)
        {
            return GetTSMemberInfo(memberInfo).mName;
        }
        public string MemberInfo_GetSignature(IntPtr memberInfo)
        {
            return GetTSMemberInfo(memberInfo).mSignature;
        }
        public string MemberInfo_GetPrototypeString(IntPtr memberInfo)
        {
            return GetTSMemberInfo(memberInfo).mPrototypeString;
        }
        public Int32 MemberInfo_GetMetadataToken(IntPtr memberInfo)
        {
            return GetTSMemberInfo(memberInfo).mMetadataToken;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public Boolean MemberInfo_IsStatic(IntPtr memberInfo)
        {
            return GetTSMemberInfo(memberInfo).mIsStatic;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public Boolean MemberInfo_IsFromBaseClass(IntPtr memberInfo)
        {
            // A distance of 0 means the member is declared on the class itself; any other value is
            // reported as inherited.
            return (GetTSMemberInfo(memberInfo).mBaseClassDistance != 0);
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public Boolean MemberInfo_IsAmbiguous(IntPtr memberInfo)
        {
            return GetTSMemberInfo(memberInfo).mIsAmbiguous;
        }
        public string MemberInfo_GetHelpString(IntPtr memberInfo)
        {
            return GetTSMemberInfo(memberInfo).mHelpString;
        }
        public IntPtr MemberInfo_GetReturnValueInfo(IntPtr memberInfo)
        {
            // A member can have no return value info; in that case IntPtr.Zero is returned and no
            // handle is allocated.
            TSReturnValueInfo returnValueInfo = GetTSMemberInfo(memberInfo).mReturnValue;

            if (returnValueInfo != null)
                return System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(returnValueInfo));
            else
                return IntPtr.Zero;
        }
        public Int32 MemberInfo_GetNumParameters(IntPtr memberInfo)
        {
            return GetTSMemberInfo(memberInfo).mParameters.Count;
        }
        /// <summary>
        /// Valid indexes run from 0 to MemberInfo_GetNumParameters minus one.
        /// </summary>
        public IntPtr MemberInfo_GetNthParameterInfo(IntPtr memberInfo, Int32 index)
        {
            return System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(GetTSMemberInfo(memberInfo).mParameters[index]));
        }

        public string ReturnValueInfo_GetHelpString(IntPtr returnValueInfo)
        {
            return GetTSReturnValueInfo(returnValueInfo).mHelpString;
        }

        public string DataTypeInfo_GetTypeName(IntPtr dataTypeInfo)
        {
            return GetTSDataTypeInfo(dataTypeInfo).mTypeName;
        }
        public TSDotNetTypes DataTypeInfo_GetTestStandType(IntPtr dataTypeInfo)
        {
            return GetTSDataTypeInfo(dataTypeInfo).mTestStandType;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public Boolean DataTypeInfo_IsByRef(IntPtr dataTypeInfo)
        {
            return GetTSDataTypeInfo(dataTypeInfo).mIsByRef;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public Boolean DataTypeInfo_IsPointer(IntPtr dataTypeInfo)
        {
            // Any pointer level above zero is reported as a pointer, so one level and two levels
            // give the same answer.
            return (GetTSDataTypeInfo(dataTypeInfo).mPointerLevel > 0) ? true : false;
        }
        public Int32[] DataTypeInfo_GetNumDimensions(IntPtr dataTypeInfo)
        {
            return GetTSDataTypeInfo(dataTypeInfo).mNumDimensions;
        }
        public Int32 DataTypeInfo_GetExternalAssemblyIdIndex(IntPtr dataTypeInfo)
        {
            // GetAssemblyIdForCallPath treats a negative index as a type from the same assembly
            // and uses a non-negative one with AssemblyInfo_GetExternalAssemblyId.
            return GetTSDataTypeInfo(dataTypeInfo).mExternalAssemblyIdIndex;
        }

        public string ParameterInfo_GetName(IntPtr parameterInfo)
        {
            return GetTSParameterInfo(parameterInfo).mName;
        }
        public string ParameterInfo_GetHelpString(IntPtr parameterInfo)
        {
            return GetTSParameterInfo(parameterInfo).mHelpString;
        }
        public string ParameterInfo_GetDefaultValue(IntPtr parameterInfo)
        {
            return GetTSParameterInfo(parameterInfo).mDefaultValue;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public Boolean ParameterInfo_IsOutOnly(IntPtr parameterInfo)
        {
            return GetTSParameterInfo(parameterInfo).mIsOutOnly;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public Boolean ParameterInfo_IsLcid(IntPtr parameterInfo)
        {
            return GetTSParameterInfo(parameterInfo).mIsLcid;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public Boolean ParameterInfo_IsOptional(IntPtr parameterInfo)
        {
            return GetTSParameterInfo(parameterInfo).mIsOptional;
        }

        public TSDotNetTypes EnumInfo_GetUnderlyingType(IntPtr enumInfo)
        {
            return GetTSEnumInfo(enumInfo).mUnderlyingType;
        }

        public void StructDefInfo_LoadHelpStringsIfNeeded(IntPtr structDefInfo)
        {
            TSStructDefInfo thisClassInfo = GetTSStructDefInfo(structDefInfo);

            thisClassInfo.LoadHelpStringsIfNeeded();
        }
        /// <summary>
        /// Count and index both use the fields in their original order, while the signature lookup
        /// below searches mFields.
        /// </summary>
        public Int32 StructDefInfo_GetNumFields(IntPtr structDefInfo)
        {
            return GetTSStructDefInfo(structDefInfo).mFieldsSortedByOriginalOrder.Count;
        }
        public IntPtr StructDefInfo_GetNthFieldInfo(IntPtr structDefInfo, Int32 index)
        {
            return System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(GetTSStructDefInfo(structDefInfo).mFieldsSortedByOriginalOrder[index]));
        }
        public IntPtr StructDefInfo_GetFieldInfoBySignature(IntPtr structDefInfo, string signature)
        {
            TSMemberInfo fieldInfo = TSMemberInfo.GetMemberBySignature(GetTSStructDefInfo(structDefInfo).mFields, signature);

            if (fieldInfo != null)
                return System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(fieldInfo));
            else
                return IntPtr.Zero;
        }

        /// <summary>
        /// Releases a handle from any of the accessors above. After this the IntPtr must not be
        /// passed to this manager again, because the handle no longer refers to an object.
        /// </summary>
        public void FreeObjectHandle(IntPtr objectHandle)
        {
            // Unpin/Free the GCHandle.

            System.Runtime.InteropServices.GCHandle gCHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(objectHandle);

            gCHandle.Free();
        }


        /// <summary>
        /// Empties both caches under the lock, so the next request reloads each assembly and
        /// retries any that failed before. Handles already given out keep their objects alive until
        /// they are freed.
        /// </summary>
        public void ClearAssemblyInfoCache()
        {
            using( @lock lock1 = new @lock(this) )
            {
                mAssemblies.Clear();
                mAssembliesWithLoadFailures.Clear();
            }
        }


        /// <summary>
        /// Follows a chain of member calls and returns the assembly that defines the type the last
        /// step returns. Steps run over the shorter of the two arrays, so empty arrays return the
        /// root id. For example, with classNames {"A","B"}, if A's member with signatures[0]
        /// returns a type whose external index is 2, step 1 looks up "B" in that referenced
        /// assembly. If the index is negative, the chain stays in the current assembly.
        /// </summary>
        public TSAssemblyId GetAssemblyIdForCallPath(TSAssemblyId rootAssemblyId, string[] classNames, string[] signatures)
        {
            TSAssemblyId currentAssemblyId = rootAssemblyId;

            TSAssemblyInfo assemblyInfo = GetAssemblyInfo_CallFromMetaDataAppDomainOnly(rootAssemblyId);

            for (int callPathIndex = 0; callPathIndex < classNames.Length && callPathIndex < signatures.Length; callPathIndex++)
            {
                // Passing true means a class name that is not in the current assembly is reported
                // by GetClassInfoByName instead of returning null.
                TSClassInfo classInfo = assemblyInfo.GetClassInfoByName(classNames[callPathIndex], true);
                TSMemberInfo memberInfo;

                string signature = signatures[callPathIndex];

                memberInfo = TSMemberInfo.GetMemberBySignature(classInfo.mMembers, signature);

                if (memberInfo == null)
                {
                    ManagedToUnmanagedUtilities.ThrowManagedTEException(ManagedToUnmanagedUtilities.GetRString("ERR_DESCR", "MEMBER_NOT_PART_OF_CLASS", signatures[callPathIndex], classNames[callPathIndex], assemblyInfo.mFullName), TEError.kTEErrorOperationFailed);
                }
                else if (memberInfo.mMemberType != TSDotNetMemberTypes.UseExisting)
                {
                    TSReturnValueInfo returnValueInfo = memberInfo.mReturnValue;

                    // Don't allow arrays.
                    if (    (returnValueInfo == null)
                         || returnValueInfo.IsArray
                       )
                    {
                        ManagedToUnmanagedUtilities.ThrowManagedTEException(ManagedToUnmanagedUtilities.GetRString("ERR_DESCR", "MEMBER_DOES_NOT_RETURN_CALLABLE_TYPE", signatures[callPathIndex], classNames[callPathIndex], assemblyInfo.mFullName), TEError.kTEErrorOperationFailed);
                    }
                    else
                    {
                        Int32 externalAssemblyIdIndex = memberInfo.mReturnValue.mExternalAssemblyIdIndex;

                        if (externalAssemblyIdIndex >= 0)
                        {
                            // Both the id and the info are switched, so the next class name is
                            // resolved in the referenced assembly.
                            currentAssemblyId = assemblyInfo.GetExternalAssemblyId(externalAssemblyIdIndex);
                            assemblyInfo = GetAssemblyInfo_CallFromMetaDataAppDomainOnly(currentAssemblyId);
                        }
                    }
                }
            }

            return currentAssemblyId;
        }

        /// <summary>
        /// Passes no prefetch arguments, so each cache miss creates and then disposes its own app
        /// domain holder, without registering the assembly resolve handler.
        /// </summary>
        public TSAssemblyInfo GetAssemblyInfo_CallFromMetaDataAppDomainOnly(TSAssemblyId assemblyId)
        {
            return GetAssemblyInfo(assemblyId, null, false);
        }

        /// <summary>
        /// Private, so an instance in this domain is only made by InitializeSingleton.
        /// </summary>
        private AssemblyInfoManager()
        {
            mAssemblies = new Dictionary<string, TSAssemblyInfo>();
            mAssembliesWithLoadFailures = new Dictionary<string, TSAssemblyWithLoadFailureInfo>();
        }

        /// <summary>
        /// Central cache lookup. A fresh recorded failure is rethrown, a fresh cached entry is
        /// returned, and otherwise the metadata is read with the lock released and the first result
        /// stored wins. When prefetch arguments are given, their app domain holder and retriever
        /// are created on first use and reused for later calls in the same prefetch run.
        /// </summary>
        private TSAssemblyInfo GetAssemblyInfo(TSAssemblyId                          assemblyId,
                                               PrefetchExternalAssemblyInfoArguments prefetchExternalAssemblyInfoArgs,
                                               [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] Boolean registerAssemblyResolveEventHandler)
        {
            // Both caches use this key, so a success and a failure for the same id replace each
            // other's state.
            string key = assemblyId.GetKey();
            TSAssemblyInfo assemblyInfo = null;
            // Stays false if the failure check throws, including when it rethrows a recorded
            // failure, so the catch block does not record that exception a second time.
            Boolean checkedLoadFailures = false;

            try
            {
                TSManagedAppDomainHolder appDomainHolder = null;

                try
                {
                    using (@lock lock1 = new @lock(this))
                    {
                        TSAssemblyWithLoadFailureInfo loadFailureInfo;

                        if (mAssembliesWithLoadFailures.TryGetValue(key, out loadFailureInfo))
                        {
                            // A stale failure entry is dropped and loading is retried; a current
                            // one rethrows the stored message without trying to load again.
                            if (loadFailureInfo.InfoIsOutOfDate())
                                mAssembliesWithLoadFailures.Remove(key);
                            else
                                ManagedToUnmanagedUtilities.ThrowManagedTEException(loadFailureInfo.mErrorMessage, TEError.kTEErrorOperationFailed);
                        }

                        checkedLoadFailures = true;

                        if (mAssemblies.TryGetValue(key, out assemblyInfo))
                        {
                            // Only entries that are still current relative to the unload-all count
                            // are returned; a stale entry is removed and reloaded below.
                            if (!assemblyInfo.InfoIsOutOfDate(GetUnloadAllModulesCount()))
                                return assemblyInfo;

                            mAssemblies.Remove(key);
                        }

                        // The lock is released during the slow metadata load so that other threads
                        // can use the caches meanwhile; two threads may therefore load the same
                        // assembly at the same time.
                        lock1.release();

                        TSAssemblyInfo newAssemblyInfo;

                        if (prefetchExternalAssemblyInfoArgs != null)
                        {
                            // The holder and retriever are stored in the shared arguments, so
                            // every referenced assembly in one prefetch run reuses a single app
                            // domain; the thread procedure disposes it afterwards.
                            if (prefetchExternalAssemblyInfoArgs.mAppDomainHolder == null)
                                prefetchExternalAssemblyInfoArgs.mAppDomainHolder = new TSManagedAppDomainHolder(kConfigurationAppDomainFriendlyName, true, registerAssemblyResolveEventHandler);

                            if (prefetchExternalAssemblyInfoArgs.mTSMetaDataRetriever == null)
                                prefetchExternalAssemblyInfoArgs.mTSMetaDataRetriever = prefetchExternalAssemblyInfoArgs.mAppDomainHolder.GetAppDomain().CreateInstanceFromAndUnwrap(System.Reflection.Assembly.GetExecutingAssembly().CodeBase, typeof(TSMetaDataRetriever).FullName) as TSMetaDataRetriever;

                            newAssemblyInfo = prefetchExternalAssemblyInfoArgs.mTSMetaDataRetriever.CreateAssemblyInfo(assemblyId.mStrongNameOrPath, assemblyId.mInGAC);
                        }
                        else
                        {
                            // Outside a prefetch run, each load gets its own app domain, which the
                            // finally block disposes once the metadata has been read.
                            appDomainHolder = new TSManagedAppDomainHolder(kConfigurationAppDomainFriendlyName, true, registerAssemblyResolveEventHandler);

                            TSMetaDataRetriever metaDataRetriever = appDomainHolder.GetAppDomain().CreateInstanceFromAndUnwrap(System.Reflection.Assembly.GetExecutingAssembly().CodeBase, typeof(TSMetaDataRetriever).FullName) as TSMetaDataRetriever;

                            newAssemblyInfo = metaDataRetriever.CreateAssemblyInfo(assemblyId.mStrongNameOrPath, assemblyId.mInGAC);
                        }

                        // Reacquired before touching mAssemblies again, because the dictionary is
                        // only accessed under this lock.
                        lock1.acquire();

                        // Another thread might have added this assembly while the lock was released.
                        if (!mAssemblies.TryGetValue(key, out assemblyInfo))
                        {
                            // Only when no other thread stored an entry while the lock was
                            // released; otherwise the stored entry is returned and this load's
                            // result is discarded.
                            mAssemblies.Add(key, newAssemblyInfo);
                            assemblyInfo = newAssemblyInfo;
                        }
                    }
                }
                finally
                {
                    // Only the per-call holder is disposed here; a prefetch holder stays open for
                    // the remaining referenced assemblies.
                    if (appDomainHolder != null)
                        appDomainHolder.Dispose();
                }
            }
            catch (Exception exception)
            {
                // The exception is recorded by key, so later requests rethrow its message until
                // the entry is out of date or the cache is cleared. The original exception is
                // rethrown either way.
                if (checkedLoadFailures)
                {
                    using (@lock lock2 = new @lock(this))
                    {
                        mAssembliesWithLoadFailures[key] = new TSAssemblyWithLoadFailureInfo(assemblyId, exception);
                    }
                }

                throw;
            }

            return assemblyInfo;
        }

        /// <summary>
        /// Each of these helpers turns a handle made by GCHandle.ToIntPtr back into its object and
        /// casts it, so a handle of the wrong kind causes an InvalidCastException.
        /// </summary>
        private TSAssemblyInfo GetAssemblyInfo(IntPtr assemblyInfo)
        {
            System.Runtime.InteropServices.GCHandle gCHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(assemblyInfo);

            return (TSAssemblyInfo)gCHandle.Target;
        }
        private TSClassInfo GetTSClassInfo(IntPtr classInfo)
        {
            System.Runtime.InteropServices.GCHandle gCHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(classInfo);

            return (TSClassInfo)gCHandle.Target;
        }
        private TSMemberInfo GetTSMemberInfo(IntPtr memberInfo)
        {
            System.Runtime.InteropServices.GCHandle gCHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(memberInfo);

            return (TSMemberInfo)gCHandle.Target;
        }
        private TSReturnValueInfo GetTSReturnValueInfo(IntPtr returnValueInfo)
        {
            System.Runtime.InteropServices.GCHandle gCHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(returnValueInfo);

            return (TSReturnValueInfo)gCHandle.Target;
        }
        private TSDataTypeInfo GetTSDataTypeInfo(IntPtr dataTypeInfo)
        {
            System.Runtime.InteropServices.GCHandle gCHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(dataTypeInfo);

            return (TSDataTypeInfo)gCHandle.Target;
        }
        private TSParameterInfo GetTSParameterInfo(IntPtr parameterInfo)
        {
            System.Runtime.InteropServices.GCHandle gCHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(parameterInfo);

            return (TSParameterInfo)gCHandle.Target;
        }
        private TSEnumInfo GetTSEnumInfo(IntPtr enumInfo)
        {
            System.Runtime.InteropServices.GCHandle gCHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(enumInfo);

            return (TSEnumInfo)gCHandle.Target;
        }
        private TSStructDefInfo GetTSStructDefInfo(IntPtr structDefInfo)
        {
            System.Runtime.InteropServices.GCHandle gCHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(structDefInfo);

            return (TSStructDefInfo)gCHandle.Target;
        }

        /// <summary>
        /// Runs on a thread pool thread and loads every referenced assembly of the main assembly
        /// through the shared arguments, so all of them reuse one app domain. Failures are ignored
        /// here, though GetAssemblyInfo may still have recorded them in the failure cache.
        /// </summary>
        private static void PrefetchExternalAssemblyInfoThreadProc(Object stateInfo)
        {
            PrefetchExternalAssemblyInfoArguments prefetchArgs = stateInfo as PrefetchExternalAssemblyInfoArguments;

            try
            {
                foreach (TSAssemblyId externalAssemblyId in prefetchArgs.mMainAssembly.mExternalAssembliesList)
                {
                    try
                    {
                        prefetchArgs.mAssemblyInfoManager.GetAssemblyInfo(externalAssemblyId, prefetchArgs, false);
                    }
                    catch (Exception)
                    {
                        // Ignore failures while prefetching.
                    }
                }
            }
            finally
            {
                // Disposes the holder that the first successful GetAssemblyInfo call in this run
                // created; it stays null if no call reached that point.
                TSManagedAppDomainHolder appDomainHolder = prefetchArgs.mAppDomainHolder;

                if (appDomainHolder != null)
                    appDomainHolder.Dispose();
            }
        }

        /// <summary>
        /// Loaded assembly info by id key; read and written only under the lock on this manager.
        /// </summary>
        private Dictionary<string, TSAssemblyInfo> mAssemblies;
        /// <summary>
        /// Recent load failures by id key, checked before mAssemblies so a failing assembly is not
        /// reloaded on every request.
        /// </summary>
        private Dictionary<string, TSAssemblyWithLoadFailureInfo> mAssembliesWithLoadFailures;

        /// <summary>
        /// Per app domain; it may hold a proxy to a manager that lives in another domain.
        /// </summary>
        private static AssemblyInfoManager gAssemblyInfoManager = null;
    }
}
