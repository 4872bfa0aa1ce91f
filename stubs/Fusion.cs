// Stand-in for Fusion, the .NET Framework's assembly cache API (fusion.dll: CreateAssemblyEnum,
// IAssemblyEnum.GetNextAssembly, IAssemblyName.GetDisplayName), which is not on this platform.
// It lists the assemblies in the global assembly cache folder of the running runtime (Mono's
// lib/mono/gac); this runtime has no download cache, so that cache is listed empty. Display names
// are read from the assembly files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace DotNetAdapterManagedSupport
{
    internal interface IAssemblyName
    {
        int GetDisplayName(StringBuilder displayName, ref uint displayNameLength, uint displayFlags);
    }

    internal interface IAssemblyEnum
    {
        int GetNextAssembly(IntPtr reserved, out IAssemblyName assemblyName, uint flags);
    }

    internal static class Fusion
    {
        internal const uint ASM_CACHE_GAC = 2;
        internal const uint ASM_DISPLAYF_FULL = 0xA7;

        private const int S_OK = 0;
        private const int S_FALSE = 1;
        private const int E_INSUFFICIENT_BUFFER = unchecked((int)0x8007007A);

        /// <summary>
        /// Ignores assemblyName and both reserved arguments, so no name filter ever applies, unlike
        /// Fusion, which narrows the enumeration to assemblies matching a given name.
        /// </summary>
        internal static int CreateAssemblyEnum(out IAssemblyEnum assemblyEnum, IntPtr reserved, IAssemblyName assemblyName, uint cacheFlags, IntPtr reserved2)
        {
            List<string> files = new List<string>();
            string gacFolder = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(typeof(object).Assembly.Location)), "gac");
            if (cacheFlags == ASM_CACHE_GAC && Directory.Exists(gacFolder))
            {
                files.AddRange(Directory.GetFiles(gacFolder, "*.dll", SearchOption.AllDirectories));
            }

            assemblyEnum = new FolderAssemblyEnum(files);
            return S_OK;
        }

        private class FolderAssemblyEnum : IAssemblyEnum
        {
            private readonly List<string> mFiles;
            private int mNext;

            public FolderAssemblyEnum(List<string> files)
            {
                mFiles = files;
            }

            public int GetNextAssembly(IntPtr reserved, out IAssemblyName assemblyName, uint flags)
            {
                while (mNext < mFiles.Count)
                {
                    try
                    {
                        assemblyName = new FileAssemblyName(AssemblyName.GetAssemblyName(mFiles[mNext++]).FullName);
                        return S_OK;
                    }
                    catch (BadImageFormatException)
                    {
                        // Not an assembly.
                    }
                }

                assemblyName = null;
                return S_FALSE;
            }
        }

        private class FileAssemblyName : IAssemblyName
        {
            private readonly string mDisplayName;

            public FileAssemblyName(string displayName)
            {
                mDisplayName = displayName;
            }

            /// <summary>
            /// displayFlags is ignored and the full name is always written, whereas Fusion formats
            /// only the parts the flags select.
            /// </summary>
            public int GetDisplayName(StringBuilder displayName, ref uint displayNameLength, uint displayFlags)
            {
                uint requiredLength = (uint)mDisplayName.Length + 1;
                if (displayName == null || displayNameLength < requiredLength)
                {
                    displayNameLength = requiredLength;
                    return E_INSUFFICIENT_BUFFER;
                }

                displayName.Append(mDisplayName);
                displayNameLength = requiredLength;
                return S_OK;
            }
        }
    }
}
