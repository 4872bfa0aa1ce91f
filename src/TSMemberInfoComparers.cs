using System;
using System.Collections.Generic;

namespace DotNetAdapterManagedSupport
{
	// Orders members by name, then by kind: calls, gets, sets. Module1.FindMemberByName searches with it,
	// using Method for a plain name and GetProperty/SetProperty for a name with a " - Get"/" - Set" postfix,
	// so a field's getter and setter are found the same way as a property's.
	public class MemberNameComparer : IComparer<TSMemberInfo>
	{
		/// <summary>
		/// Ordinal comparison is case-sensitive and culture-independent, so "Value" and "value" are
		/// different names and sort the same on every machine.
		/// </summary>
		public int Compare(TSMemberInfo x, TSMemberInfo y)
		{
			int result = String.CompareOrdinal(x.mName, y.mName);

			if (result == 0)
				result = GetMemberKindOrder(x.mMemberType).CompareTo(GetMemberKindOrder(y.mMemberType));

			return result;
		}

		private static int GetMemberKindOrder(TSDotNetMemberTypes memberType)
		{
			switch (memberType)
			{
				case TSDotNetMemberTypes.GetProperty:
				case TSDotNetMemberTypes.GetField:
					return 1;
				case TSDotNetMemberTypes.SetProperty:
				case TSDotNetMemberTypes.SetField:
					return 2;
				default:
					return 0;
			}
		}
	}

	// The order of MemberNameComparer, then by signature, so that a sort is total and agrees with the search.
	public class MemberNameComparerForSortingOnly : IComparer<TSMemberInfo>
	{
		private MemberNameComparer mMemberNameComparer = new MemberNameComparer();

		public int Compare(TSMemberInfo x, TSMemberInfo y)
		{
			int result = mMemberNameComparer.Compare(x, y);

			if (result == 0)
				result = String.CompareOrdinal(x.mSignature, y.mSignature);

			return result;
		}
	}

	// Orders members as they are declared (struct fields).
	public class OrderNumberComparer : IComparer<TSMemberInfo>
	{
		public int Compare(TSMemberInfo x, TSMemberInfo y)
		{
			// Members with the same order number compare equal.
			return x.mOrderNumber.CompareTo(y.mOrderNumber);
		}
	}
}
