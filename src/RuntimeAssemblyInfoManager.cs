/*
 * Keeps a per-process cache of assembly info built in the current app domain, keyed by assembly id
 * and also indexed by full name. A miss releases the lock on the manager while
 * AssemblyInfoRetriever reads the assembly, then rechecks so that the first stored result wins.
 * The full-name index has its own lock, so lookups by name do not wait for the main cache.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime;
using msclr;  // for the lock class

namespace DotNetAdapterManagedSupport
{
    internal class RuntimeAssemblyInfoManager
    {
        /// <summary>
        /// Created when the type is initialized, so GetManager never returns null.
        /// </summary>
        static RuntimeAssemblyInfoManager gRuntimeAssemblyInfoManager = new RuntimeAssemblyInfoManager();

        public static RuntimeAssemblyInfoManager GetManager()
        {
            return gRuntimeAssemblyInfoManager;
        }

        /// <summary>
        /// Unlike AssemblyInfoManager, this has no staleness check or failure cache: nothing in
        /// this class removes entries, and a failed retrieval simply throws to the caller.
        /// </summary>
        public TSAssemblyInfo GetAssemblyInfo(TSAssemblyId assemblyId)
        {
            TSAssemblyInfo assemblyInfo = null;
            string key = assemblyId.GetKey();

            using (@lock lock1 = new @lock(this))
            {
                if (!mAssemblies.TryGetValue(key, out assemblyInfo))
                {
                    AssemblyInfoRetriever assemblyInfoRetriever;

                    // Released while the assembly is read so that other threads can use the cache;
                    // two threads can load the same id concurrently.
                    lock1.release();
                    {
                        assemblyInfoRetriever = new AssemblyInfoRetriever(assemblyId.mStrongNameOrPath,
                                                                          assemblyId.mInGAC,
                                                                          null,
                                                                          true);
                        assemblyInfoRetriever.RetrieveInfo();
                    }
                    lock1.acquire();

                    // Check again since some other thread might have added this assembly while the lock was released.
                    if (!mAssemblies.TryGetValue(key, out assemblyInfo))
                    {
                        mAssemblies.Add(key, assemblyInfoRetriever.AssemblyInfo);
                        assemblyInfo = assemblyInfoRetriever.AssemblyInfo;

                        // The name index is locked while the main lock is still held;
                        // GetAssemblyInfoFromFullName takes only this inner lock, so the two locks
                        // are always taken in the same order.
                        using (@lock lock2 = new @lock(mAssembliesFromFullName))
                        {
                            // If two ids resolve to the same full name, the first one stored stays
                            // in the name index.
                            if (!mAssembliesFromFullName.ContainsKey(assemblyInfo.mFullName))
                                mAssembliesFromFullName.Add(assemblyInfo.mFullName, assemblyInfo);
                        }
                    }
                }
            }

            return assemblyInfo;
        }

        public TSAssemblyInfo GetBasicTypesAssemblyInfo()
        {
            // A GAC assembly is identified by its full name, otherwise by its file location,
            // matching the two TSAssemblyId forms.
            System.Reflection.Assembly basicTypesAssembly = typeof(Int32).Assembly; // All basic types should be in the same assembly.

            TSAssemblyId assemblyId;

            if (basicTypesAssembly.GlobalAssemblyCache)
                assemblyId = new TSAssemblyId(basicTypesAssembly.FullName, true);
            else
                assemblyId = new TSAssemblyId(basicTypesAssembly.Location, false);

            return GetAssemblyInfo(assemblyId);
        }

        public TSAssemblyInfo GetAssemblyInfoFromFullName(String fullName)
        {
            // Only finds assemblies that have already been loaded through GetAssemblyInfo; any
            // other name returns null.
            using (@lock lock1 = new @lock(mAssembliesFromFullName))
            {
                TSAssemblyInfo assemblyInfo;

                if (mAssembliesFromFullName.TryGetValue(fullName, out assemblyInfo))
                {
                    return assemblyInfo;
                }
                else
                {
                    return null;
                }
            }
        }

        private RuntimeAssemblyInfoManager()
        {
            mAssemblies = new Dictionary<string, TSAssemblyInfo>();
            mAssembliesFromFullName = new Dictionary<string, TSAssemblyInfo>();
        }

        private Dictionary<string, TSAssemblyInfo> mAssemblies;
        private Dictionary<string, TSAssemblyInfo> mAssembliesFromFullName;
    }
}
