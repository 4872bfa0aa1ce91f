/*
 * Keeps a process-wide registry of AppDomains with a reference count per entry. Entries are keyed
 * by domain id and, for shared domains, also by unique name. Callers acquire, add-ref and release
 * ids, and when a count reaches zero the entry is removed; if the manager created that domain, it
 * is unloaded on a thread-pool thread. Each registered domain gets a TSAppDomainExecutor
 * instantiated inside it, which holds objects behind GCHandles, registers an IPC channel and an
 * assembly-resolve hook, and runs execution-manager calls there. All dictionary access happens
 * under lock(this) on the single instance in gManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;
using System.Threading;

namespace DotNetAdapterManagedSupport
{
    // This class is an "AppDomain manager" that runs in the .NET AppDomain where an engine instance resides.
    public class TSAppDomainManager : MarshalByRefObject
    {
        /// <summary>
        /// Set by InitializeSingleton either to a new manager or to an existing instance passed in;
        /// GetTSAppDomainExecutor and TSManagedAppDomainHolder read it without a null check.
        /// </summary>
        public static TSAppDomainManager gManager = null;
        public static string gProcessGUIDForGetObjectIdentity = null;

        #region MarshalByRefObject

        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();
            // A zero InitialLeaseTime gives the lease an infinite lifetime, so remote references
            // to this manager are not disconnected when a lease runs out.
            if (lease.CurrentState == LeaseState.Initial)
            {
                lease.InitialLeaseTime = TimeSpan.Zero;
            }

            return lease;
        }
        #endregion

        #region Non-public API

        public static void InitializeSingleton(TSAppDomainManager existingTSAppDomainManager)
        {
            if (existingTSAppDomainManager != null)
            {
                gManager = existingTSAppDomainManager;
            }
            else
            {
                gManager = new TSAppDomainManager();
            }
        }

        /// <summary>
        /// Returns the id of the named shared domain. If the name is unknown, the domain is created
        /// and registered; otherwise the existing entry's count is incremented.
        /// registerAssemblyResolveEventHandler only matters on creation, so a later caller gets the
        /// existing domain as it was set up.
        /// </summary>
        public int AcquireAppDomain(String uniqueAppDomainName, bool registerAssemblyResolveEventHandler)
        {
            lock (this) // Protects the dictionaries.
            {
                TSAppDomainInfo appDomainInfo = null;
                if (!mAppDomainByName.TryGetValue(uniqueAppDomainName, out appDomainInfo))
                {
                    // Creating under the lock means two callers racing on the same name cannot
                    // both create a domain.
                    appDomainInfo = CreateAppDomain(uniqueAppDomainName, true, registerAssemblyResolveEventHandler);
                }
                else
                {
                    ++appDomainInfo.mRefCount;
                }

                return appDomainInfo.mId;
            }
        }

        /// <summary>
        /// The domain is registered by id only, so it can be reached only through the returned id,
        /// and two calls with the same name yield two distinct domains.
        /// </summary>
        public int CreateNewPrivateAppDomain(String appDomainName, bool registerAssemblyResolveEventHandler)
        {
            lock (this) // Protects the dictionaries.
            {
                TSAppDomainInfo appDomainInfo = CreateAppDomain(appDomainName, false, registerAssemblyResolveEventHandler);
                return appDomainInfo.mId;
            }
        }

        /// <summary>
        /// Unlike AcquireAppDomain, this never creates a domain. When the name is unknown, it
        /// returns false and leaves appDomainId unchanged.
        /// </summary>
        public bool AcquireAppDomainIfExists(String uniqueAppDomainName, ref int appDomainId)
        {
            lock (this) // Protects the dictionaries.
            {
                TSAppDomainInfo appDomainInfo = null;
                if (false == mAppDomainByName.TryGetValue(uniqueAppDomainName, out appDomainInfo))
                {
                    return false;
                }

                ++appDomainInfo.mRefCount;
                appDomainId = appDomainInfo.mId;
                return true;
            }
        }

        /// <summary>
        /// Registers a domain that this manager did not create. The entry has no name and gets
        /// false as its last constructor argument, where CreateAppDomain passes true;
        /// ReleaseAppDomain unloads only entries whose mMaintainLifetime is set.
        /// </summary>
        public int AcquireExistingAppDomain(AppDomain appDomain)
        {
            lock (this) // Protects the dictionaries.
            {
                TSAppDomainInfo appDomainInfo = null;

                if (false == mAppDomainById.TryGetValue(appDomain.Id, out appDomainInfo))
                {
                    // The executor type is loaded into the target domain from this assembly's
                    // CodeBase, so that domain must be able to load the same file. When the domain
                    // differs from the current one, the result is a remoting proxy.
                    TSAppDomainExecutor executor = appDomain.CreateInstanceFromAndUnwrap(
                        Assembly.GetExecutingAssembly().CodeBase,
                        typeof(TSAppDomainExecutor).FullName) as TSAppDomainExecutor;
                    // Runs inside the target domain. The first executor created there becomes that
                    // domain's gLocalExecutor, and any later one is swapped for it, so each domain
                    // uses one executor, the same one GetLocalExecutor returns there.
                    executor = executor.SetLocalExecutorIfNeeded();

                    appDomainInfo = new TSAppDomainInfo(appDomain, executor, null, appDomain.Id, false);
                    mAppDomainById.Add(appDomainInfo.mId, appDomainInfo);
                }
                else
                {
                    ++appDomainInfo.mRefCount;
                }
                return appDomainInfo.mId;
            }
        }

        /// <summary>
        /// Unknown ids are ignored, so an add-ref after the entry has been removed has no effect.
        /// </summary>
        public void AddRefAppDomain(int appDomainId)
        {
            lock (this) // Protects the dictionaries.
            {
                TSAppDomainInfo appDomainInfo = null;
                if (!mAppDomainById.TryGetValue(appDomainId, out appDomainInfo))
                {
                    return;
                }

                ++appDomainInfo.mRefCount;
            }
        }

        /// <summary>
        /// Decrements the count. For example, a count of 2 drops to 1 and the method returns; a
        /// count of 1 drops to 0 and the entry is torn down. Unknown ids are ignored, so an extra
        /// release after removal does nothing.
        /// </summary>
        public void ReleaseAppDomain(int appDomainId)
        {
            TSAppDomainInfo appDomainInfoToUnload = null;

            lock (this) // Protects the dictionaries.
            {
                TSAppDomainInfo appDomainInfo = null;
                if (false == mAppDomainById.TryGetValue(appDomainId, out appDomainInfo))
                {
                    return;
                }

                --appDomainInfo.mRefCount;
                if (appDomainInfo.mRefCount != 0)
                {
                    return;
                }

                // At zero the entry leaves both dictionaries at once, so AcquireAppDomain can
                // create a new domain with the same name even while the old one is still
                // unloading.
                if (appDomainInfo.mUniqueName != null)
                {
                    mAppDomainByName.Remove(appDomainInfo.mUniqueName);
                }

                mAppDomainById.Remove(appDomainInfo.mId);

                if (false == appDomainInfo.mMaintainLifetime)
                {
                    return;
                }

                appDomainInfoToUnload = appDomainInfo;
            }

            // Unloading AppDomains is not done under the lock.
            if (appDomainInfoToUnload != null)
            {
                // AppDomain.Unload blocks until the domain's threads have stopped, so it runs on a
                // pool thread. This keeps other acquire and release calls from waiting, and the
                // caller returns before unloading finishes.
                ThreadPool.QueueUserWorkItem(UnloadAppDomainThreadProc, appDomainInfoToUnload);
            }
        }

        /// <summary>
        /// Static, so the current-domain case is answered from this domain's gLocalExecutor without
        /// touching the manager. Any other id must already be registered, because the lookup result
        /// is dereferenced directly.
        /// </summary>
        public static TSAppDomainExecutor GetTSAppDomainExecutor(int appDomainId)
        {
            if (AppDomain.CurrentDomain.Id == appDomainId)
            {
                return TSAppDomainExecutor.GetLocalExecutor();
            }

            return gManager.InternalGetTSAppDomainExecutor(appDomainId);
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing, which
        /// TSManagedAppDomainHolder.GetAppDomain passes on to its caller.
        /// </summary>
        public AppDomain GetAppDomain(int appDomainId)
        {
            lock (this)
            {
                TSAppDomainInfo appDomainInfo = null;
                if (mAppDomainById.TryGetValue(appDomainId, out appDomainInfo))
                {
                    return appDomainInfo.mAppDomain;
                }

                return null;
            }
        }

        public void SetGCInterval(int intervalInMS)
        {
            // Only the interval changes here; what happens on each tick is defined by TSGCTimer.
            mGCTimer.Interval = intervalInMS;
        }
        public int GetGCInterval() { return mGCTimer.Interval; }

        public void DoGC(TSDoDotNetGarbageCollectionOptions options)
        {
            // With the Async flag, mDoAsyncGCTimer is asked for one delayed collection with a time
            // value of 2000. Without it, collection runs synchronously on the calling thread.
            if ((options & TSDoDotNetGarbageCollectionOptions.Async) != 0)
            {
                mDoAsyncGCTimer.DoOneTimeGCAfterTimeExpires(2000);
            }
            else
            {
                DoSynchronousGCForCOMObjectDestruction();
            }
        }

        public static void DoSynchronousGCForCOMObjectDestruction()
        {
            // Two collect-and-wait rounds are made. The first runs finalizers of unreachable
            // objects, such as runtime callable wrappers that release COM references. The second
            // collects objects that only became unreachable once those finalizers had run.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        #endregion

        #region Private

        /// <summary>
        /// Private, so instances come only from InitializeSingleton.
        /// </summary>
        private TSAppDomainManager()
        {
            mAppDomainByName = new Dictionary<string, TSAppDomainInfo>();
            mAppDomainById = new Dictionary<int, TSAppDomainInfo>();

            mGCTimer = new TSGCTimer();
            mDoAsyncGCTimer = new TSDoAsyncGCTimer();
        }

        private TSAppDomainExecutor InternalGetTSAppDomainExecutor(int appDomainId)
        {
            return GetTSAppDomainInfo(appDomainId).mExecutor;
        }

        private TSAppDomainInfo GetTSAppDomainInfo(int appDomainId)
        {
            lock (this)
            {
                TSAppDomainInfo appDomainInfo = null;
                if (mAppDomainById.TryGetValue(appDomainId, out appDomainInfo))
                    return appDomainInfo;

                return null;
            }
        }

        private static void UnloadAppDomainThreadProc(object stateInfo)
        {
            TSAppDomainInfo appDomainInfo = stateInfo as TSAppDomainInfo;

            // The channel was registered inside the domain being unloaded, so it is unregistered
            // through that domain's executor before Unload is called; the entry has already left
            // both dictionaries.
            appDomainInfo.mExecutor.UnregisterForDotNetRemotingIfRequired();

            AppDomain.Unload(appDomainInfo.mAppDomain);
        }

        // The returned appDomainInfo can be used via an "AddRef" operation (or with the lock still acquired).
        private TSAppDomainInfo CreateAppDomain(string name, bool allowFutureLookupsByName, bool registerAssemblyResolveEventHandler)
        {
            // Create a new AppDomain.
            AppDomain newAppDomain = AppDomain.CreateDomain(name);

            // Next, create an instance of a class that runs in the new AppDomain
            TSAppDomainExecutor executor = newAppDomain.CreateInstanceFromAndUnwrap(
                Assembly.GetExecutingAssembly().CodeBase,
                typeof(TSAppDomainExecutor).FullName) as TSAppDomainExecutor;
            // In a freshly created domain gLocalExecutor is still null, so this executor becomes
            // that domain's local executor.
            executor = executor.SetLocalExecutorIfNeeded();

            // Register for .NET Remoting (if desired), and also register a AssemblyResolve handler that runs in the new AppDomain.
            if (registerAssemblyResolveEventHandler)
            {
                // Runs in the new domain, so the IPC channel and the AssemblyResolve handler
                // belong to it and not to the manager's domain.
                executor.RegisterForDotNetRemotingAndRegisterAssemblyResolveEventHandler();
            }

            // Add it to our Dictionary.
            TSAppDomainInfo appDomainInfo = new TSAppDomainInfo(newAppDomain, executor, allowFutureLookupsByName ? name : null, newAppDomain.Id, true);
            // Dictionary.Add throws on a duplicate key. A new domain has a fresh id, and
            // AcquireAppDomain only reaches this point when the name is absent, so neither Add
            // collides for those callers.
            mAppDomainById.Add(appDomainInfo.mId, appDomainInfo);
            if (allowFutureLookupsByName)
            {
                mAppDomainByName.Add(appDomainInfo.mUniqueName, appDomainInfo);
            }

            return appDomainInfo;
        }

        /// <summary>
        /// Holds only entries created through AcquireAppDomain. Every such entry is also in
        /// mAppDomainById, and ReleaseAppDomain removes it from both together.
        /// </summary>
        private Dictionary<string, TSAppDomainInfo> mAppDomainByName;
        /// <summary>
        /// Holds every registered entry: shared, private, and adopted through
        /// AcquireExistingAppDomain.
        /// </summary>
        private Dictionary<int, TSAppDomainInfo> mAppDomainById;
        private TSGCTimer mGCTimer;
        private TSDoAsyncGCTimer mDoAsyncGCTimer;
        #endregion
    }

    /// <summary>
    /// Instantiated inside each registered domain and reached from other domains through a proxy.
    /// Its instance methods run in the domain it lives in, so the handles, channels and resolve
    /// handlers it creates belong to that domain.
    /// </summary>
    public class TSAppDomainExecutor : MarshalByRefObject
    {
        /// <summary>
        /// Set by the registration method and cleared after a successful unregister; null means
        /// there is nothing to unregister.
        /// </summary>
        IpcChannel mIpcChannel;

        public TSAppDomainExecutor()
        {
            mIpcChannel = null;
        }

        #region MarshalByRefObject

        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();
            // A zero InitialLeaseTime makes the lease infinite, so proxies held by the manager
            // stay usable for as long as the domain exists.
            if (lease.CurrentState == LeaseState.Initial)
            {
                lease.InitialLeaseTime = TimeSpan.Zero;
            }

            return lease;
        }

        #endregion

        #region executors
        public static TSAppDomainExecutor GetLocalExecutor()
        {
            return gLocalExecutor;
        }

        /// <summary>
        /// Returns this domain's first executor, which may not be this instance; callers keep the
        /// returned value.
        /// </summary>
        public TSAppDomainExecutor SetLocalExecutorIfNeeded()
        {
            if (gLocalExecutor == null)
            {
                gLocalExecutor = this;
            }
            return gLocalExecutor;
        }
        #endregion

        #region .net remoting
        public void RegisterForDotNetRemotingAndRegisterAssemblyResolveEventHandler()
        {
            BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            // Full filtering lets incoming calls carry object references and every serializable
            // type, which the Low level rejects.
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;

            var props = new Hashtable();

            // A fresh GUID in both names, with the process id added to the port name, keeps each
            // registration's names distinct from those of any other channel.
            Guid guid = Guid.NewGuid();
            string strGuid = guid.ToString();

            props["portName"] =
                "NationalInstruments_TestStand_Engine_IpcChannel_portName"
                + "@"
                + strGuid
                + "@"
                + Process.GetCurrentProcess().Id.ToString();

            props["name"] = "NationalInstruments_TestStand_Engine_IpcChannel_name"
                + "@"
                + strGuid;

            IpcChannel ipcChannel = new IpcChannel(props, clientProvider, serverProvider);

            mIpcChannel = ipcChannel;

            // Meant to run once per executor. A second call registers another channel under new
            // names and adds the handler again, and mIpcChannel then keeps only the latest
            // channel.
            ChannelServices.RegisterChannel(ipcChannel, false);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveEventHandlerForMovingCodeModulesFromLoadFromToLoadContext);
        }


        /// <summary>
        /// Exceptions are swallowed so that unloading in UnloadAppDomainThreadProc goes ahead even
        /// if unregistering fails. The field is cleared only after success, so a later call after
        /// success does nothing.
        /// </summary>
        public void UnregisterForDotNetRemotingIfRequired()
        {
            try
            {
                if (mIpcChannel != null)
                {
                    ChannelServices.UnregisterChannel(mIpcChannel);
                    mIpcChannel = null;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region object handle manipulation
        public IntPtr AllocateObjectHandle(object @object)
        {
            // A normal GCHandle keeps the object alive until FreeObjectHandle frees it. The
            // returned IntPtr is meaningful only to an executor in this same domain.
            GCHandle handle = GCHandle.Alloc(@object);
            return GCHandle.ToIntPtr(handle);
        }

        public IntPtr AllocateObjectHandleForIUnknown(IntPtr unknownPtrToObject)
        {
            // Gets a managed object for the COM pointer, such as a runtime callable wrapper, and
            // pins its lifetime behind a handle the same way AllocateObjectHandle does.
            object @object = Marshal.GetObjectForIUnknown(unknownPtrToObject);
            GCHandle handle = GCHandle.Alloc(@object);
            return GCHandle.ToIntPtr(handle);
        }

        public void FreeObjectHandle(IntPtr objectHandle, TSDisposeType disposeType)
        {
            // The target is disposed first unless the type is None, and then the handle is always
            // freed; the IntPtr must not be used after this.
            if (disposeType != TSDisposeType.None)
            {
                GCHandle handle = GCHandle.FromIntPtr(objectHandle);
                object @object = handle.Target;

                TSUtilities.TSDispose(@object, disposeType);
            }

            // Free the normal way.
            {
                GCHandle handle = GCHandle.FromIntPtr(objectHandle);
                handle.Free();
            }
        }

        public object GetObjectFromHandle(IntPtr objectHandle)
        {
            // GCHandle.FromIntPtr throws InvalidOperationException for IntPtr.Zero, and the handle
            // must come from this domain.
            GCHandle handle = GCHandle.FromIntPtr(objectHandle);
            object @object = handle.Target;
            return @object;
        }

        public IntPtr GetIUnknownForObject(IntPtr objectHandle)
        {
            GCHandle handle = GCHandle.FromIntPtr(objectHandle);
            object @object = handle.Target;
            // GetIUnknownForObject adds a COM reference, so the caller owns the returned pointer
            // and must release it.
            return Marshal.GetIUnknownForObject(@object);
        }

        public string ObjectHandleToString(IntPtr objectHandle)
        {
            GCHandle handle = GCHandle.FromIntPtr(objectHandle);
            object @object = handle.Target;
            // The handle must refer to a non-null object, and exceptions thrown by ToString reach
            // the caller.
            string result = @object.ToString();

            return result;
        }

        // Returns null if the handle refers to a null object.
        public string ObjectHandleToDisplayString(IntPtr objectHandle, ref bool exceptionOccurredCallingToString)
        {
            string toStringResult = null, result = null;
            Exception stringException = null;

            // If the handle's target is null, this stays false and the method returns null without
            // formatting anything.
            exceptionOccurredCallingToString = false; // only gets set to true in a rare failure condition
            GCHandle handle = GCHandle.FromIntPtr(objectHandle);
            object @object = handle.Target;
            if (@object != null)
            {
                toStringResult = String.Empty;
                try
                {
                    toStringResult = @object.ToString();
                }
                catch (Exception e)
                {
                    stringException = e;
                    exceptionOccurredCallingToString = true;

                    // The exception message becomes the ToString text, so the display still shows
                    // the type name along with the failure.
                    toStringResult = ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "OBJ_REF_DISPLAY_STRING_EXCEPTION_OCCURRED", stringException.Message);
                }

                // Needs to be done after try-catch in case the ToString is sandboxed and still throws exceptions!
                string name = @object.GetType().ToString();

                // Convert it to an empty string if it's just the name of the type.
                if (toStringResult == null || toStringResult == name)
                {
                    // For example, an object whose ToString returns its own type name, such as a
                    // plain object returning "System.Object", is shown with the name-only format.
                    toStringResult = String.Empty;
                }

                // Get rid of extremely long strings
                if (toStringResult.Length > 4096)
                {
                    // A 5000-character result is cut to its first 4096 characters, followed by
                    // "...".
                    toStringResult = toStringResult.Substring(0, 4096) + "...";
                }

                // Picks the format with both the type name and the text when there is text, and
                // the name-only format otherwise.
                if (false == String.IsNullOrEmpty(toStringResult))
                {
                    result = ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "OBJ_REF_DISPLAY_STRING_WITH_TOSTRING", name, toStringResult);
                }
                else
                {
                    result = ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "OBJ_REF_DISPLAY_STRING", name);
                }
            }

            return result;
        }

        /// <returns>true if the handles refer to the same object.</returns>
        public bool ObjectsAreEqual(IntPtr objectHandle1, IntPtr objectHandle2)
        {
            // Compares references: two distinct boxed copies of the value 5 compare false, while
            // two handles to the same object compare true.
            return GetObjectFromHandle(objectHandle1) == GetObjectFromHandle(objectHandle2);
        }

        public bool IsCOMObject(IntPtr objectHandle)
        {
            object @object = null;
            bool result = false;

            GCHandle handle = GCHandle.FromIntPtr(objectHandle);
            @object = handle.Target;
            if (@object != null)
            {
                // A null target gives false instead of an exception.
                result = Marshal.IsComObject(@object);
            }

            return result;
        }

        public void DoGCCollect()
        {
            GC.Collect();
        }
        #endregion

        #region execution manager
        public void DoExecutionManagerExecute(
            IntPtr executionManagerObjectHandle,
            IntPtr appDomainHolder,
            IntPtr dotNetModule,
            IntPtr sequenceContext,
            bool breakOnEntry,
            IntPtr moduleArguments
            )
        {
            // The handle must have been allocated by this executor, and its target must be an
            // ExecutionManager. The call runs in this executor's domain, and the other pointers
            // are passed through unchanged.
            ExecutionManager mgr = (ExecutionManager)GetObjectFromHandle(executionManagerObjectHandle);
            mgr.Execute(appDomainHolder, dotNetModule, sequenceContext, breakOnEntry, moduleArguments);
        }

        // Resolves assemblies of code modules that are moved from the LoadFrom context to the Load context.
        internal static Assembly AssemblyResolveEventHandlerForMovingCodeModulesFromLoadFromToLoadContext(object sender, ResolveEventArgs args)
        {
            // Matches the requested full display name against assemblies
            // RuntimeAssemblyInfoManager has recorded; null lets the runtime continue its normal
            // failure handling.
            var tsAssemblyInfo = RuntimeAssemblyInfoManager.GetManager().GetAssemblyInfoFromFullName(args.Name);
            if (tsAssemblyInfo != null)
            {
                return tsAssemblyInfo.mAssembly;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Static fields are separate in each AppDomain, so each domain keeps its own first
        /// executor here.
        /// </summary>
        private static TSAppDomainExecutor gLocalExecutor = null;
        #endregion
    }
}
