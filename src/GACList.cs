/*
 * Gathers strong names from the global assembly cache with two Fusion queries into one list, then
 * sorts it and drops duplicates so that a name returned by both queries appears once.
 */
using System.Collections.Generic;

namespace DotNetAdapterManagedSupport
{
    public partial class GACList
    {
        public static List<string> GetGACAssemblyStrongNames()
        {
            List<string> strongNames = new List<string>();
            GACList.GetGACAssemblyNamesWithFusion(strongNames, Fusion.ASM_CACHE_GAC);
            GACList.GetGACAssemblyNamesWithFusion(strongNames, 4U);
            strongNames.Sort();
            // Walks backward comparing each entry with the one before it. After sorting,
            // duplicates are adjacent, and removing at i does not shift the index still to be
            // checked.
            int i = strongNames.Count - 1;
            if (i >= 1)
            {
                do
                {
                    int previous = i - 1;
                    if (strongNames[previous] == strongNames[i])
                    {
                        strongNames.RemoveAt(i);
                    }
                    i = previous;
                }
                while (i >= 1);
            }
            return strongNames;
        }
    }
}
