/*
 * Describes a data type for the adapter: base Type, name, by-ref flag, pointer depth, array
 * dimension entries, an external assembly index and generic arguments. The properties derive
 * pointer and array status from those fields.
 */
using System;
using System.Reflection;

namespace DotNetAdapterManagedSupport
{
	[SerializableAttribute]
	public class TSDataTypeInfo
	{
		// If you add fields here, also properly modify the "Assembly\zzMarshalInfoSupport_DataStructures.cpp" file.
		public System.Type mBaseType;
		public String mTypeName;
		public TSDotNetTypes mTestStandType;
		public System.Boolean mIsByRef;
		public System.Int32 mPointerLevel;
		public System.Int32[] mNumDimensions;
		public System.Int32 mExternalAssemblyIdIndex;
		public TSDataTypeInfo[] mGenericArguments;

		/// <summary>
		/// Shallow copy: the clone shares the mNumDimensions and mGenericArguments arrays with the
		/// original.
		/// </summary>
		public TSDataTypeInfo MemberwiseClone()
		{
			return (TSDataTypeInfo)(base.MemberwiseClone());
		}

        public bool IsPointer
        {
            get { return (mPointerLevel > 0); }
        }

		public bool IsArray
		{
			get { return ((mNumDimensions != null) && (mNumDimensions.Length > 0)); }
		}

		/// <summary>
		/// One entry in mNumDimensions means a plain array; two or more mean an array of arrays.
		/// </summary>
		public bool IsArrayOfArrays
		{
			get { return ((mNumDimensions != null) && (mNumDimensions.Length > 1)); }
		}
	}
}
