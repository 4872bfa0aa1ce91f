/*
 * Appends the full display names of the assemblies in a Fusion assembly cache to the caller's
 * list, which is not cleared first.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DotNetAdapterManagedSupport
{
    public partial class GACList
    {
        // Adds the display names of the assemblies in the cache that cacheFlags names (2: GAC, 4: download cache).
        private static void GetGACAssemblyNamesWithFusion(List<string> assemblyNames, uint cacheFlags)
        {
            IAssemblyEnum assemblyEnum = null;
            // A negative HRESULT or a missing enumerator leaves the list unchanged.
            if (Fusion.CreateAssemblyEnum(out assemblyEnum, IntPtr.Zero, null, cacheFlags, IntPtr.Zero) < 0 || assemblyEnum == null)
            {
                return;
            }

            IAssemblyName assemblyName = null;
            // Any nonzero result stops the loop, including the one that ends the enumeration.
            while (assemblyEnum.GetNextAssembly(IntPtr.Zero, out assemblyName, 0) == 0 && assemblyName != null)
            {
                uint length = 0;
                // This first call passes no buffer and only reports the length needed in
                // characters; the second fills a buffer of that size, and a name whose second call
                // fails is skipped.
                assemblyName.GetDisplayName(null, ref length, Fusion.ASM_DISPLAYF_FULL);

                StringBuilder displayName = new StringBuilder((int)length);
                if (assemblyName.GetDisplayName(displayName, ref length, Fusion.ASM_DISPLAYF_FULL) >= 0)
                {
                    assemblyNames.Add(displayName.ToString());
                }
            }
        }
    }
}
