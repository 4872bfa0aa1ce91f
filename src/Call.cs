/*
 * Serializable descriptions of a parameter and a return value that add a name, help text, default
 * value and direction flags to the shared data-type info.
 */
using System;

namespace DotNetAdapterManagedSupport
{
    [Serializable]
    public class TSParameterInfo : TSDataTypeInfo
    {
        public string mName;

        public string mHelpString;

        public string mDefaultValue;

        public bool mIsOutOnly;

        public bool mIsLcid;

        public bool mIsOptional;
    }

    [Serializable]
    public class TSReturnValueInfo : TSDataTypeInfo
    {
        public string mHelpString;
    }
}
