using System;

namespace DotNetAdapterManagedSupport
{
    // What the TSAppDomainManager keeps for each AppDomain it hands out.
    internal class TSAppDomainInfo
    {
        public AppDomain mAppDomain;
        public TSAppDomainExecutor mExecutor;
        public string mUniqueName;       // null when the AppDomain cannot be looked up by name.
        /// <summary>
        /// Always the AppDomain's own Id in the entries the manager creates, and the key in its
        /// by-id dictionary.
        /// </summary>
        public int mId;
        public bool mMaintainLifetime;   // true when the AppDomain is unloaded on its last release.
        /// <summary>
        /// The creator holds the first reference. When ReleaseAppDomain takes the count to 0, it
        /// drops the entry.
        /// </summary>
        public int mRefCount;

        public TSAppDomainInfo(AppDomain appDomain, TSAppDomainExecutor executor, string uniqueName, int id, bool maintainLifetime)
        {
            mAppDomain = appDomain;
            mExecutor = executor;
            mUniqueName = uniqueName;
            mId = id;
            mMaintainLifetime = maintainLifetime;
            mRefCount = 1;
        }
    }
}
