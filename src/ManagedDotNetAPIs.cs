/*
 * Serializable record describing an enum type: its Type, its names and values, and its underlying
 * numeric kind.
 */
using System;
using Microsoft.Win32;

namespace DotNetAdapterManagedSupport
{
    [Serializable]
    public class TSEnumInfo
    {
        public Type mType;
        public string[] mEnumNames;
        public Array mEnumValues;
        public TSDotNetTypes mUnderlyingType;

        public TSEnumInfo()
        {
        }
    }
}
