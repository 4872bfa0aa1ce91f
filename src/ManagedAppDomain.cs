/*
 * Wraps one reference-counted registration in the shared TSAppDomainManager singleton so that
 * disposing the holder gives the reference back. The constructor either creates a private domain
 * or acquires a named shared one, and keeps only the returned domain id. Later lookups of the
 * domain or its executor go through the manager by that id, except when the id is the current
 * domain's. gManager must be initialized before any holder is constructed.
 */
using System;

namespace DotNetAdapterManagedSupport
{
    // Holds a reference to an AppDomain that is managed by the TSAppDomainManager.
    public class TSManagedAppDomainHolder : IDisposable
    {
        #region non-static methods for use by the DLL code

        private void ReleaseAppDomainReference()
        {
            TSAppDomainManager.gManager.ReleaseAppDomain(mAppDomainId);
        }

        #endregion

        #region Public API

        public TSManagedAppDomainHolder(string appDomainName, bool createNewPrivateAppDomain, bool registerAssemblyResolveEventHandler)
        {
            if (createNewPrivateAppDomain)
            {
                mAppDomainId = TSAppDomainManager.gManager.CreateNewPrivateAppDomain(appDomainName, registerAssemblyResolveEventHandler);
            }
            else
            {
                mAppDomainId = TSAppDomainManager.gManager.AcquireAppDomain(appDomainName, registerAssemblyResolveEventHandler);
            }
        }

        public AppDomain GetAppDomain()
        {
            // When the holder refers to the domain running this code, the current domain is
            // returned without taking the manager's lock.
            if (AppDomain.CurrentDomain.Id == mAppDomainId)
            {
                return AppDomain.CurrentDomain;
            }

            return TSAppDomainManager.gManager.GetAppDomain(mAppDomainId);
        }

        public TSAppDomainExecutor GetTSAppDomainExecutor()
        {
            return TSAppDomainManager.GetTSAppDomainExecutor(mAppDomainId);
        }

        #endregion

        #region Non-public API

        int mAppDomainId;

        // Dispose
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only an explicit Dispose call releases the reference, because the class declares
                // no finalizer.
                TSAppDomainManager.gManager.ReleaseAppDomain(mAppDomainId);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
