using System;

namespace DotNetAdapterManagedSupport
{
    #region Shared Enums, Structs, & Classes

    // This class is Serializable so the fields can be passed over .NET Remoting.
    [Serializable]
    public class TSAssemblyId
    {
        public bool mInGAC;
        public string mStrongNameOrPath;

        public TSAssemblyId(string strongNameOrPath, bool inGAC)
        {
            mInGAC = inGAC;
            mStrongNameOrPath = strongNameOrPath;
        }

        public string GetKey()
        {
            // The newline separates the flag from the name, so the same name inside and outside
            // the GAC yields distinct keys.
            return mInGAC.ToString() + "\n" + mStrongNameOrPath;
        }
    }
    #endregion
}
