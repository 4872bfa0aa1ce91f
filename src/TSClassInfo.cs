/*
 * Holds the serializable description of one .NET class: its Type, kind, name, help text and a
 * member table keyed by signature, plus a second list of members sorted by name that the
 * constructor leaves null. Member lookups go through the static helpers on TSMemberInfo. Signature
 * lookups use mMembers, while name lookups and the unloadable-type probe search
 * mMembersSortedByMemberName. GetMemberNames builds parallel signature and display-name lists,
 * either for instance members or for constructors, special entries and static members. Help
 * strings are read on demand from the XML file path passed to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace DotNetAdapterManagedSupport
{
	[SerializableAttribute]
	public class TSClassInfo
	{
		// If you add fields here, also properly modify the "Assembly\zzMarshalInfoSupport_DataStructures.cpp" file.
		public	  System.Type                              mType;
		/// <summary>
		/// TSAssemblyInfo.GetClassNames reads this to append the struct, interface or not-creatable
		/// tag to the display name.
		/// </summary>
		public    TSDotNetClassTypes                       mClassType;
		/// <summary>
		/// Full type name. TSAssemblyInfo.GetClassNames shortens it by the assembly's common
		/// namespace prefix for display only and returns it unchanged as the type name.
		/// </summary>
		public    System.String                            mName;
		public	  System.String                            mHelpStringMemberName;
		public	  System.String                            mHelpString;
		public    System.String                            mHelpFilePath;
		public    System.Boolean                           mHelpStringsLoaded;
		public    System.Boolean                           mHasConstructors;
		public    System.Int32                             mInstanceMembersCount;
		/// <summary>
		/// TSAssemblyInfo.GetClassNames lists classes with this flag after all other non-internal
		/// classes.
		/// </summary>
		public    System.Boolean                           mIsFullySpecifiedGeneric;
        public	  System.Boolean                           mIsDirectlyReferencedFullySpecifiedGeneric;
        /// <summary>
        /// Classes with this flag set are left out of both lists built by
        /// TSAssemblyInfo.GetClassNames.
        /// </summary>
        public	  System.Boolean							mIsInternal;
		/// <summary>
		/// Keyed by signature, so GetMemberBySignature is an exact key match and GetMemberNames
		/// enumerates members in key order.
		/// </summary>
		public    SortedList<String, TSMemberInfo>         mMembers;
		/// <summary>
		/// Stays null until something assigns it; every lookup by member name searches this list,
		/// not mMembers.
		/// </summary>
		public    List<TSMemberInfo>                       mMembersSortedByMemberName;

		/// <summary>
		/// A null or empty helpFilePath makes LoadHelpStringsIfNeeded do nothing.
		/// </summary>
		public TSClassInfo(String helpFilePath)
		{
			mHelpStringsLoaded = false;
			mHelpFilePath = helpFilePath;
			mMembers = new SortedList<String, TSMemberInfo>();
			mMembersSortedByMemberName = null;
			mIsFullySpecifiedGeneric = false;
            mIsDirectlyReferencedFullySpecifiedGeneric = false;
            mIsInternal = false;
        }
		
		public void LoadHelpStringsIfNeeded()
		{
			if (!String.IsNullOrEmpty(mHelpFilePath))
			{
				// A new reader is built on every call; nothing here checks or sets
				// mHelpStringsLoaded.
				XmlCommentReader xmlReader = new XmlCommentReader(mHelpFilePath);

				if (xmlReader != null)
					xmlReader.LoadTSClassInfoHelpStrings(this);
			}
		}

		public TSMemberInfo GetMemberBySignature(String signature)
		{
			TSMemberInfo memberInfo = TSMemberInfo.GetMemberBySignature(mMembers, signature);
			
			return memberInfo;
		}

		/// <summary>
		/// If the name itself is not found, the helper retries with " - Get" and then " - Set"
		/// appended.
		/// </summary>
		public TSMemberInfo GetMemberByMemberName(String memberName, ref Boolean ambiguousMatchDueToOverloads)
		{
			TSMemberInfo memberInfo = TSMemberInfo.GetMemberByMemberName(mMembersSortedByMemberName, memberName, ref ambiguousMatchDueToOverloads);

			return memberInfo;
		}

		/// <summary>
		/// With instanceMembers true, only non-static methods, property accessors and field
		/// accessors are returned. With false, the result is the UseExisting entry, then
		/// constructors, then the CreateRemote entry, then static members. Example: constructors C1
		/// and C2, both special entries and static method S give UseExisting, C1, C2, CreateRemote,
		/// S.
		/// </summary>
		public void GetMemberNames(ref List<String> signatures, ref List<String> displayNames, Boolean instanceMembers)
		{
			String staticMemberTag = ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "STATIC_MEMBER_TAG");
			String ambiguousMemberTag = ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "AMBIGUOUS_MEMBER_TAG");

			signatures = new List<String>();
			displayNames = new List<String>();
			
			// The signature must always match an entry from the enumerator associated with IDispatchMemberID,
			// but the display name can be anything.  Although we'll need to use the signature string with
			// IDispatchMemberID anyway, we'll use a method that always gives a signature that will match the
			// enumerator, no matter what.

			if (instanceMembers)
			{
				// Instance members (top - second line):
				foreach (TSMemberInfo instanceMember in mMembers.Values)
				{
					switch (instanceMember.mMemberType)
					{
						case TSDotNetMemberTypes.Method:
						case TSDotNetMemberTypes.GetProperty:
						case TSDotNetMemberTypes.SetProperty:
						case TSDotNetMemberTypes.GetField:
						case TSDotNetMemberTypes.SetField:
						{
							if (!instanceMember.mIsStatic)
							{
								String displayName = instanceMember.mSignature;

								// Only the display name gets the ambiguous tag; the signature
								// stays bare so it still matches the member enumerator.
								if (instanceMember.mIsAmbiguous)
									displayName = displayName + ambiguousMemberTag;

								signatures.Add(instanceMember.mSignature);
								displayNames.Add(displayName);
							}
							break;
						}
					}
				}
				// Returning here keeps static members out of the instance list.
				return;
			}
			else
			{
				TSMemberInfo createRemote = null;
				TSMemberInfo useExisting = null;
				Int32 createRemoteInsertionIndex = -1;

				foreach (TSMemberInfo member in mMembers.Values)
				{
					switch (member.mMemberType)
					{
						case TSDotNetMemberTypes.Constructor:
							signatures.Add(member.mSignature);
							displayNames.Add(member.mSignature);
						break;
						// If several members of a special kind exist, only the last one seen is
						// kept.
						case TSDotNetMemberTypes.UseExisting:
							useExisting = member;
						break;
						case TSDotNetMemberTypes.CreateRemote:
							createRemote = member;
						break;
					}
				}

				// The index is still -1 here, so CreateRemote lands right after the constructors.
				if (createRemote != null)
				{
					if (createRemoteInsertionIndex < 0)
						createRemoteInsertionIndex = signatures.Count;

					signatures.Insert(createRemoteInsertionIndex, createRemote.mSignature);
					displayNames.Insert(createRemoteInsertionIndex, ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "DISPLAY_NAME_FOR_CREATE_REMOTE_CALL"));
				}

				if (useExisting != null)
				{
					// Inserting at index 0 after CreateRemote puts UseExisting first in both
					// lists.
					signatures.Insert(0, useExisting.mSignature);
					displayNames.Insert(0, ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "DISPLAY_NAME_FOR_USE_EXISTING_CALL"));
				}
			}

			// Static members (bottom three lines):
			foreach (TSMemberInfo staticMember in mMembers.Values)
			{
				switch (staticMember.mMemberType)
				{
					case TSDotNetMemberTypes.Method:
					case TSDotNetMemberTypes.GetProperty:
					case TSDotNetMemberTypes.SetProperty:
					case TSDotNetMemberTypes.GetField:
					case TSDotNetMemberTypes.SetField:
					{
						if (staticMember.mIsStatic)
						{
							signatures.Add(staticMember.mSignature);
							// Static members get the static tag in the display name only.
							displayNames.Add(staticMember.mSignature + staticMemberTag);
                        }
						break;
					}
				}
			}
		}

        /// <summary>
        /// Builds the name under which a member needing an unloadable type is stored and looks it
        /// up. Example: "Foo - Get" becomes "Foo {Requires Unloadable Type} - Get". A plain "Foo"
        /// becomes "Foo {Requires Unloadable Type}", and the name lookup then also retries it with
        /// " - Get" and " - Set". Returns true and the assembly name when found; otherwise it
        /// returns false and the assembly name is set to null.
        /// </summary>
        public bool IsPossiblyMemberWithUnloadableType(string memberName, ref string unloadableAssemblyName)
        {
            string getOrSetPostfix = null;
            if (memberName.EndsWith(" - Get", StringComparison.Ordinal))
                getOrSetPostfix = " - Get";
            else if (memberName.EndsWith(" - Set", StringComparison.Ordinal))
                getOrSetPostfix = " - Set";

            if (getOrSetPostfix != null)
            {
                memberName = memberName.Remove(memberName.Length - getOrSetPostfix.Length);
            }

            memberName = memberName + " {Requires Unloadable Type}";

            if (getOrSetPostfix != null)
            {
                memberName = memberName + getOrSetPostfix;
            }

            bool ambiguousMatchDueToOverloads = false;

            TSMemberInfo mi = TSMemberInfo.GetMemberByMemberName(mMembersSortedByMemberName, memberName, ref ambiguousMatchDueToOverloads);

            if (mi != null)
                unloadableAssemblyName = mi.mUnloadableAssemblyFromWhichATypeIsRequired;
            else
                unloadableAssemblyName = null;

            return (mi != null);
        }
    }
}
