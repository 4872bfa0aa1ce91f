/*
 * Runs inside the separate app domain that AssemblyInfoManager creates and builds a TSAssemblyInfo
 * there with AssemblyInfoRetriever, so the examined assemblies load into that domain while the
 * result goes back to the caller.
 */
using System;

using System.Reflection; // for .NET-based introspection

namespace DotNetAdapterManagedSupport
{
    internal class TSMetaDataRetriever : MarshalByRefObject
    {
        [System.Security.Permissions.SecurityPermissionAttribute(
              System.Security.Permissions.SecurityAction.Demand,
              Flags=System.Security.Permissions.SecurityPermissionFlag.Infrastructure)]
        public override Object InitializeLifetimeService()
        {
            // A zero initial lease time gives an unlimited lease, so the proxy held by
            // AssemblyInfoManager stays usable for the whole load.
            System.Runtime.Remoting.Lifetime.ILease lease = (System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();

            if (lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial)
            {
                lease.InitialLeaseTime = new TimeSpan(0);
            }

            return lease;
        }

        /// <summary>
        /// The managers pass TSAssemblyId.mInGAC as isStrongName, which selects whether
        /// strongNameOrPath is read as a full name or a file path.
        /// </summary>
        public TSAssemblyInfo CreateAssemblyInfo( string strongNameOrPath, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] Boolean isStrongName )
        {
            AssemblyInfoRetriever retriever = new AssemblyInfoRetriever( strongNameOrPath, isStrongName, null, false );

            retriever.RetrieveInfo();

            return retriever.AssemblyInfo;
        }
    }
}
