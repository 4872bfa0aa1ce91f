using System.Collections.Generic;

namespace DotNetAdapterManagedSupport
{
    public partial class GACList
    {
        public static List<string> GetGACAssemblyStrongNames()
        {
            List<string> list = new List<string>();
            GACList.GetGACAssemblyNamesWithFusion(list, 2U);
            GACList.GetGACAssemblyNamesWithFusion(list, 4U);
            list.Sort();
            int i = list.Count - 1;
            if (i >= 1)
            {
                do
                {
                    int num = i - 1;
                    if (list[num] == list[i])
                    {
                        list.RemoveAt(i);
                    }
                    i = num;
                }
                while (i >= 1);
            }
            return list;
        }
    }
}
