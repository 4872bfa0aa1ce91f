using System;

namespace DotNetAdapterManagedSupport
{
    // State of one background prefetch of the assemblies that an assembly refers to. The AppDomain holder
    // and the metadata retriever are created by the first assembly read and reused by the others.
    internal class PrefetchExternalAssemblyInfoArguments
    {
        public TSManagedAppDomainHolder mAppDomainHolder;
        public TSMetaDataRetriever mTSMetaDataRetriever;
        public TSAssemblyInfo mMainAssembly;
        public AssemblyInfoManager mAssemblyInfoManager;

        /// <summary>
        /// mainAssembly and assemblyInfoManager are stored as given, with no null check.
        /// </summary>
        public PrefetchExternalAssemblyInfoArguments(TSAssemblyInfo mainAssembly, AssemblyInfoManager assemblyInfoManager)
        {
            // Both stay null until the first assembly read creates them.
            mAppDomainHolder = null;
            mTSMetaDataRetriever = null;
            mMainAssembly = mainAssembly;
            mAssemblyInfoManager = assemblyInfoManager;
        }
    }
}
