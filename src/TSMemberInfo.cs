/*
 * Describes one member of a .NET class or struct, such as a method, accessor, constructor or
 * special entry, with its signature, static flag, base-class distance, parameters and help text.
 * It also provides the static lookups that TSClassInfo and TSStructDefInfo use. One lookup is an
 * exact signature match in a SortedList. The other is a name search that retries with property or
 * field accessor suffixes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DotNetAdapterManagedSupport
{
	[SerializableAttribute]
	public partial class TSMemberInfo
	{
		// If you add fields here, also properly modify the "Assembly\zzMarshalInfoSupport_DataStructures.cpp" file.

		public    System.Reflection.MemberInfo   mMemberInfo;												// Not sent to C++.
		/// <summary>
		/// Read by TSClassInfo.IsPossiblyMemberWithUnloadableType to report which assembly blocked
		/// the member.
		/// </summary>
		public    System.String                  mUnloadableAssemblyFromWhichATypeIsRequired = null;	// Not sent to C++.
		public	  System.Int32                   mOrderNumber;
		public    System.Int32                   mMetadataToken;
        public    TSAssemblyId                   mDeclaringAssemblyId;
        public    TSDotNetMemberTypes            mMemberType;
		public    System.String                  mName;
		public    System.String                  mSignature;
		public    System.String                  mPrototypeString;
		public    System.Boolean                 mIsStatic;
		public	  System.Boolean                 mIsAmbiguous;
		public	  System.Int32                   mBaseClassDistance;
		public	  System.String                  mHelpStringMemberName;
		public	  System.String                  mHelpString;
		public	  TSReturnValueInfo              mReturnValue;
		public	  List<TSParameterInfo>          mParameters;

		public TSMemberInfo()
		{
			mParameters = new List<TSParameterInfo>();
		}

		/// <summary>
		/// Zero means the member is declared on the class itself; any other distance counts as
		/// inherited.
		/// </summary>
		public Boolean IsFromBaseClass
		{
			get { return (mBaseClassDistance == 0 ? false : true); }
		}

		/// <summary>
		/// Uses the same five kinds that TSClassInfo.GetMemberNames lists as instance members.
		/// Constructors and the UseExisting and CreateRemote entries never count, whatever
		/// mIsStatic holds.
		/// </summary>
		public Boolean IsInstanceMember
		{
			get
			{
				Boolean instanceMember = false;
				switch (mMemberType)
				{
					case TSDotNetMemberTypes.Method:
					case TSDotNetMemberTypes.GetProperty:
					case TSDotNetMemberTypes.SetProperty:
					case TSDotNetMemberTypes.GetField:
					case TSDotNetMemberTypes.SetField:
						{
							if (!mIsStatic)
								instanceMember = true;
							break;
						}
				}
				return instanceMember;
			}
		}

		/// <summary>
		/// Returns null when no entry has exactly this signature key.
		/// </summary>
		public static TSMemberInfo GetMemberBySignature(SortedList<String, TSMemberInfo> memberList, String signature)
		{
			TSMemberInfo memberInfo = null;
			memberList.TryGetValue(signature, out memberInfo);

			return memberInfo;
		}

		/// <summary>
		/// The ambiguity flag is reset first and then reflects the last search made. Example:
		/// "Value" not found tries "Value - Get", then "Value - Set".
		/// </summary>
		public static TSMemberInfo GetMemberByMemberName(List<TSMemberInfo> memberListSortedByMemberName, String memberName, ref Boolean ambiguousMatchDueToOverloads)
		{
			ambiguousMatchDueToOverloads = false;
			TSMemberInfo memberInfo = Module1.FindMemberByName(memberListSortedByMemberName, memberName, ref ambiguousMatchDueToOverloads);

			// If it was not found, we'll try to find either the ' - Get' postfixed
			// property, or the ' - Set' postfixed property.
			if (memberInfo == null)
			{
				// Names that already end in an accessor suffix get no retry, so "Value - Get" is
				// never searched as "Value - Get - Get".
				if ((!memberName.EndsWith(" - Get", StringComparison.Ordinal)) && (!memberName.EndsWith(" - Set", StringComparison.Ordinal)))
				{
					memberInfo = Module1.FindMemberByName(memberListSortedByMemberName, memberName + " - Get", ref ambiguousMatchDueToOverloads);
					if (memberInfo == null)
						memberInfo = Module1.FindMemberByName(memberListSortedByMemberName, memberName + " - Set", ref ambiguousMatchDueToOverloads);
				}
			}

			return memberInfo;
		}
	}
}
