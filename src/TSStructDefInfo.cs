/*
 * Describes a .NET struct's fields for the adapter. It keeps a signature-keyed SortedList plus two
 * lists, one by member name and one by original order, which the constructor leaves null. Help
 * strings are loaded on demand from the XML path given at construction. Signature lookup reuses
 * TSMemberInfo.GetMemberBySignature.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

namespace DotNetAdapterManagedSupport
{
	[SerializableAttribute]
	public class TSStructDefInfo
	{
		// If you add fields here, also properly modify the "Assembly\zzMarshalInfoSupport_DataStructures.cpp" file.
		public	  System.Type                              mType;
		public    System.Boolean                           mIsReallyNullableType;
		public    System.String                            mHelpFilePath;
		public    System.Boolean                           mHelpStringsLoaded;
		/// <summary>
		/// Keyed by signature; GetMemberBySignature matches against these keys exactly.
		/// </summary>
		public    SortedList<String, TSMemberInfo>         mFields;
		public    List<TSMemberInfo>                       mFieldsSortedByMemberName;
		public    List<TSMemberInfo>                       mFieldsSortedByOriginalOrder;
		public    System.Int32                             mTotalNumberOfFields;

		/// <summary>
		/// A null or empty helpFilePath makes LoadHelpStringsIfNeeded do nothing.
		/// </summary>
		public TSStructDefInfo(String helpFilePath)
		{
			mIsReallyNullableType = false;
			mHelpStringsLoaded = false;
			mHelpFilePath = helpFilePath;
			mFields = new SortedList<String, TSMemberInfo>();
			mFieldsSortedByMemberName = null;
			mFieldsSortedByOriginalOrder = null;
		}

		public void LoadHelpStringsIfNeeded()
		{
			if (!String.IsNullOrEmpty(mHelpFilePath))
			{
				XmlCommentReader xmlReader = new XmlCommentReader(mHelpFilePath);

				if (xmlReader != null)
					xmlReader.LoadTSStructDefInfoHelpStrings(this);
			}
		}

		/// <summary>
		/// Returns null when no field has exactly this signature.
		/// </summary>
		public TSMemberInfo GetMemberBySignature(String signature)
		{
			TSMemberInfo memberInfo = TSMemberInfo.GetMemberBySignature(mFields, signature);
			
			return memberInfo;
		}
	}
}
