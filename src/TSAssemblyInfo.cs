using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

namespace DotNetAdapterManagedSupport
{
	[SerializableAttribute]
	public class TSAssemblyInfo
	{
		// If you add fields here, also properly modify the "Assembly\zzMarshalInfoSupport_DataStructures.cpp" file.
		public System.Reflection.Assembly mAssembly = null;	  // Never sent to unmanaged code. C# adapter internal use only.
		public TSAssemblyId               mAssemblyId;
		public System.String              mFullName;
		public System.String              mFilePath;
		public System.String              mHelpFilePath;
		public System.Boolean             mHelpStringsLoaded;
		public System.String              mCommonClassNamespace;
		public System.String              mUniqueIdOfAssemblyInfo;  // This field is never sent to unmanaged code.
		public System.Boolean             mExternalAssemblyInfoPrefetchingDone;  // Never sent to unmanaged code. C# adapter internal use only.
		public Dictionary<String, String> mUnloadableTypeErrors;    // Never sent to unmanaged code. C# adapter internal use only.
        public System.Boolean             mClassesHaveMembersWithUnloadableTypes;	// Never sent to unmanaged code. C# adapter internal use only.
        public System.DateTime			  mAssemblyFileDateTimeUtc; // Used to auto-detect when we need to reload the types for a manually-refreshable assembly. 
                                                                    // Only set when the adapter is configured this way. This mechanism does not work if you change
                                                                    // any referenced assembly. This only works if you change this assembly. To do that, manually refresh.
                                                                    // If this fails, the file date does not change (and it doesn't count changes in the referenced assemblies).
        public Dictionary<String, DateTime> mAdditionalDependentAssemblyFileDateTimeUtc;
		public System.Int32 			  mUnloadAllModulesCountWhenCreated;  // Compared with a cached RuntimeInterfaceSupport.mUnloadAllModulesCount to
                                                                              // determine when appdomain data is invalidated.


        // The following members are used internally by the adapter. We may or may not actually initialize all members on creation.
        // They are surrounded by a boolean prefixed with 'm' (m at prefix means that a private member variable exists, i.e. mAllInfoLoaded),
        // and another member prefixed with 'm' (i.e. mAllClassTypes).  It is a bool flag and the associated member state that is relevant and initialized (mAllClassTypes).
        // Before using a member, you should ensure that its corresponding boolean is true, in which case it must be initialized, otherwise it should
        // not be accessed.  If ever the boolean becomes true again, then it must be assumed that the member is reinitialized. A boolean value of true
        // indicates that the relevant member data is lazily initialized and cached, back by the next boolean.
        //
        // These internal members are left public at the moment for convenience. There is no reason a C# language object couldn't be used in place of
        // these members, but the internal aspect of these members gets pretty confusing to set this up otherwise.
		private Boolean                   mAllInfoLoaded;
        public  SortedList<String, Type>  mAllClassTypes;                          // This includes un-exported (internal) classes.
        public  SortedList<String, TSClassInfo> mClasses;						   // This only includes exported types (not marked internal).
        public  Dictionary<String, TSEnumInfo> mEnums;
        public  Dictionary<String, TSStructDefInfo> mStructDefs;

        // Hold references to external assemblies that this one implicitly relies upon.
		public Dictionary<String, System.Int32> mExternalAssembliesMap;  // Setting a value uses both mExternalAssembliesMap and mExternalAssembliesList.
		public List<TSAssemblyId>         mExternalAssembliesList; 
												
		// mBasicTypesAssemblyIdIndex will be an index into mExternalAssembliesList when not -1, otherwise it refers to mscorlib assembly info.
		public Int32                      mBasicTypesAssemblyIdIndex;
        public Boolean HasUnloadableDependencies { get { return mClassesHaveMembersWithUnloadableTypes || (mUnloadableTypeErrors.Count > 0); } }

		public TSAssemblyInfo(Int32 unloadAllModulesCount)
		{
			System.Guid g = System.Guid.NewGuid();
			mUniqueIdOfAssemblyInfo = g.ToString();

			mHelpStringsLoaded = false;

            mUnloadableTypeErrors = new Dictionary<string, string>();
            mClassesHaveMembersWithUnloadableTypes = false;
            mUnloadAllModulesCountWhenCreated = unloadAllModulesCount;

			mAllInfoLoaded = false;
			mAllClassTypes = new SortedList<string, Type>();
			mClasses = new SortedList<string, TSClassInfo>();
			mEnums = new Dictionary<string, TSEnumInfo>();
			mStructDefs = new Dictionary<string, TSStructDefInfo>();
			mExternalAssembliesMap = new Dictionary<string, int>();
			mExternalAssembliesList = new List<TSAssemblyId>();
			mBasicTypesAssemblyIdIndex = -1;
			mExternalAssemblyInfoPrefetchingDone = false;
            mAssemblyFileDateTimeUtc = DateTime.MinValue;
            mAdditionalDependentAssemblyFileDateTimeUtc = new Dictionary<string, DateTime>();
        }
		
		// True when the modules were unloaded since this info was created, or when the assembly file or a file
		// of an assembly it depends on was written since.
		public Boolean InfoIsOutOfDate(Int32 unloadAllModulesCount)
		{
			if (unloadAllModulesCount != mUnloadAllModulesCountWhenCreated)
				return true;

			if ((mAssemblyFileDateTimeUtc != DateTime.MinValue) && (System.IO.File.GetLastWriteTimeUtc(mFilePath) != mAssemblyFileDateTimeUtc))
				return true;

			foreach (KeyValuePair<String, DateTime> dependentFile in mAdditionalDependentAssemblyFileDateTimeUtc)
			{
				if (System.IO.File.GetLastWriteTimeUtc(dependentFile.Key) != dependentFile.Value)
					return true;
			}

			return false;
		}

		public void LoadAllHelpStringsIfNeeded()
		{
			if (!String.IsNullOrEmpty(mHelpFilePath))
			{
				XmlCommentReader xmlReader = new XmlCommentReader(mHelpFilePath);

				if (xmlReader != null)
					xmlReader.LoadAllTSAssemblyInfoHelpStrings(this);
			}
		}

        // The className should be either a "full member name" or a "display member name":
        // "full member name" example: "NationalInstruments.TestStand.Adapters.Normal.SampleClassS1"
        // "display member name" example: "NationalInstruments.TestStand.Adapters.Normal.SampleClass1 : SampleInterface1"
        public TSClassInfo GetClassInfoByName(System.String name, Boolean throwExceptionIfNotFound)
		{
			TSClassInfo typeInfo = null;

			if (mAllClassTypes.Count > 0)
			{
				// Lock, and synchronize this code, because we are interested in a complete type loading
				// operating in order to inform the TSApp receptionist as to which of the following two results
				// should be returned:
				//	- Type is not included in this assembly.
				//  - Type was not loaded (because it is internal in order to conform to .Net recommended programming guidelines).

				lock (this)
				{
                    if (!mClasses.TryGetValue(name, out typeInfo))
                    {
                        Type type = null;
                        if (mAllClassTypes.TryGetValue(name, out type))
                        {
                            var retriever = new AssemblyInfoRetriever(mAssembly, this, true);
                            retriever.RetrieveInfoForExportedType(type, null);
                            mClasses.TryGetValue(name, out typeInfo);
                        }
                        else if (name.Contains("<"))
                        {
                            // Perhaps we got a name like "MyClass" and the type name for it is "MyClass<System.Single>" so we can't find this type.
                            // Lets load all class infos at this point and try again. This should only happen the first time this method is called
                            // BUT not when the type does not exist.
                            EnsureAllInfoLoaded();
                            mClasses.TryGetValue(name, out typeInfo);
                        }
                    }
                }

            }
            else
            {
                // This happens in the metadata appdomain for modules which had runtime code generated and for modules that were just edited.
                mClasses.TryGetValue(name, out typeInfo);
            }
            if (throwExceptionIfNotFound && (typeInfo == null))
			{
				String errorDescription = ManagedToUnmanagedUtilities.GetRString("ERR_DESCR", "CLASS_NOT_INCLUDED_IN_ASSEMBLY", name, mFullName);

                if (HasUnloadableDependencies)
                {
                    errorDescription += "\n\n";
                    errorDescription += ManagedToUnmanagedUtilities.GetRString("ERR_DESCR", "ERROR_NOTE_ASSEMBLY_HAS_UNLOADABED_DEPENDENCIES", mFullName);

                    Int32 count = 0;
                    foreach (string key in mUnloadableTypeErrors.Keys)
                    {
                        errorDescription += "\n\n";
                        count++;
                        errorDescription += ManagedToUnmanagedUtilities.GetRString("ERR_DESCR", "ERROR_PREFIX", count.ToString());
                        errorDescription += key;
                    }
                }

                ManagedToUnmanagedUtilities.ThrowManagedTEException(errorDescription, TEError.ErrInvalidArg);
			}

			return typeInfo;
		}

        // The className should be either a "full member name" or a "display member name":
        // "full member name" example: "NationalInstruments.TestStand.Adapters.Normal.SampleClassS1"
        // "display member name" example: "NationalInstruments.TestStand.Adapters.Normal.SampleClass1 : SampleInterface1"
        public TSClassInfo FindClassInfoByNameInDependencies(string name, Boolean throwExceptionIfNotFound, ref TSAssemblyInfo typesAssemblyInfo)
        {
            TSClassInfo typeInfo = null;

            if (mAllClassTypes.Count > 0)
            {
                // Lock, and synchronize this code, because we are interested in a complete type loading
                // operating in order to inform the TSApp receptionist as to which of the following two results
                // should be returned:
                //	- Type is not included in this assembly.
                //  - Type was not loaded (because it is internal in order to conform to .Net recommended programming guidelines).

                lock (this)
                {
                    EnsureAllInfoLoaded();

                    int i = 0;
                    while (!(typeInfo != null) && (i < mExternalAssembliesList.Count))
                    {
                        TSAssemblyInfo assemblyInfo = RuntimeAssemblyInfoManager.GetManager().GetAssemblyInfo(mExternalAssembliesList[i]);
                        typeInfo = assemblyInfo.GetClassInfoByName(name, false);
                        if (typeInfo != null)
                        {
                            typesAssemblyInfo = assemblyInfo;
                        }

                        i++;
                    }
                }
            }
            else
            {
                int i = 0;
                while (!(typeInfo != null) && (i < mExternalAssembliesList.Count))
                {
                    TSAssemblyInfo assemblyInfo = AssemblyInfoManager.GetManager().GetAssemblyInfo_CallFromMetaDataAppDomainOnly(mExternalAssembliesList[i]);
                    typeInfo = assemblyInfo.GetClassInfoByName(name, false);
                    if (typeInfo != null)
                    {
                        typesAssemblyInfo = assemblyInfo;
                    }

                    i++;
                }

            }

            if (throwExceptionIfNotFound && (typeInfo == null))
            {
                String errorDescription = ManagedToUnmanagedUtilities.GetRString("ERR_DESCR", "CLASS_NOT_INCLUDED_IN_ASSEMBLY", name, mFullName);
                ManagedToUnmanagedUtilities.ThrowManagedTEException(errorDescription, TEError.ErrInvalidArg);
            }

            return typeInfo;
        }

		public TSEnumInfo GetEnumInfoByName(System.String name, Boolean throwExceptionIfNotFound)
		{
			TSEnumInfo typeInfo = null;

			mEnums.TryGetValue(name, out typeInfo);
			if ((typeInfo == null) && mAllClassTypes.ContainsKey(name))
			{
				// At runtime an enum's info is loaded with its type, on demand.
				GetClassInfoByName(name, false);
				mEnums.TryGetValue(name, out typeInfo);
			}
			if (throwExceptionIfNotFound && (typeInfo == null))
			{
				String errorDescription = ManagedToUnmanagedUtilities.GetRString("ERR_DESCR", "ENUM_NOT_INCLUDED_IN_ASSEMBLY", name, mFullName);
				ManagedToUnmanagedUtilities.ThrowManagedTEException(errorDescription, TEError.ErrInvalidArg);
			}

			return typeInfo;
		}

        // The structName should be either a "full member name" or a "display member name":
        // "full member name" example: "NationalInstruments.TestStand.Adapters.Normal.SampleClassS1"
        // "display member name" example: "NationalInstruments.TestStand.Adapters.Normal.SampleClass1 : SampleInterface1"
		public TSStructDefInfo GetStructDefInfoByName(System.String name, Boolean throwExceptionIfNotFound)
		{
            TSStructDefInfo typeInfo = null;

            if (mAllClassTypes.Count > 0)
            {
                // Lock, and synchronize this code, because we are interested in a complete type loading
                // operating in order to inform the TSApp receptionist as to which of the following two results
                // should be returned:
                //	- Type is not included in this assembly.
                //  - Type was not loaded (because it is internal in order to conform to .Net recommended programming guidelines).

                lock (this)
                {
                    if (!mStructDefs.TryGetValue(name, out typeInfo))
                    {
                        Type type = null;
                        if (mAllClassTypes.TryGetValue(name, out type))
                        {
                            // In some rare cases, we actually could have a class type from the cache, but not a structdef type from mStructDefs (cached structdef).
                            // That can happen from this code path when class type actually comes from main process where we was a class currently undergoing lazy loading using a special member vtable.
                            // We should check mClasses if this is the case, as the adapter does not consider this to be ultimately a structdef.

                            TSClassInfo classInfo;
                            if (!mClasses.TryGetValue(name, out classInfo))
                            {
                                var retriever = new AssemblyInfoRetriever(mAssembly, this, true);
                                retriever.RetrieveInfoForExportedType(type, null);
                                mStructDefs.TryGetValue(name, out typeInfo);
                            }
                        }
                        else if (name.Contains("<"))
                        {
                            // Perhaps we got a name like "MyStruct" and the type name for it is "MyStruct<System.Single>" so we can't find this type.
                            // Lets load all struct info at this point and try again. This should only happen the first time this method is called
                            // BUT not when the type does not exist.
                            EnsureAllInfoLoaded();
                            mStructDefs.TryGetValue(name, out typeInfo);
                        }
                    }
                }

            }
            else
            {
                // This happens in the metadata appdomain for modules which had runtime code generated and for modules that were just edited.
                mStructDefs.TryGetValue(name, out typeInfo);
            }

            if (throwExceptionIfNotFound && (typeInfo == null))
            {
                String errorDescription = ManagedToUnmanagedUtilities.GetRString("ERR_DESCR", "STRUCT_NOT_INCLUDED_IN_ASSEMBLY", name, mFullName);
                ManagedToUnmanagedUtilities.ThrowManagedTEException(errorDescription, TEError.ErrInvalidArg);
            }

            return typeInfo;
		}

		public void GetClassNames(ref String[] typeNames, ref String[] displayNames)
		{
			String structTag = ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "STRUCT_CLASS_TAG");
			String interfaceTag = ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "INTERFACE_CLASS_TAG");
			String notCreatableTag = ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "NOT_CREATABLE_CLASS_TAG");

			if (mAllClassTypes.Count > 0)
			{
				typeNames = new String[] {};
				displayNames = new String[] {};
				return;
			}

			List<String> mTypeNames = new List<String>();
			List<String> mDisplayNames = new List<String>();

			String str;
            for (Int32 index = 0; index < mClasses.Count; index++)
			{
				if (!mClasses.Values[index].mIsInternal && !mClasses.Values[index].mIsFullySpecifiedGeneric)
				{
					mTypeNames.Add(mClasses.Values[index].mName);
					str = mClasses.Values[index].mName;
					if ((!String.IsNullOrEmpty(mCommonClassNamespace)) && str.StartsWith(mCommonClassNamespace, StringComparison.Ordinal))
						str = str.Substring(mCommonClassNamespace.Length);
					if (mClasses.Values[index].mClassType == TSDotNetClassTypes.Struct)
						str += structTag;
					else if (mClasses.Values[index].mClassType == TSDotNetClassTypes.Interface)
						str += interfaceTag;
					else if (mClasses.Values[index].mClassType == TSDotNetClassTypes.AbstractClass)
						str += notCreatableTag;
					mDisplayNames.Add(str);
				}
			}
            for (Int32 index = 0; index < mClasses.Count; index++)
			{
				if (!mClasses.Values[index].mIsInternal && mClasses.Values[index].mIsFullySpecifiedGeneric)
				{
					mTypeNames.Add(mClasses.Values[index].mName);
					str = mClasses.Values[index].mName;
					if ((!String.IsNullOrEmpty(mCommonClassNamespace)) && str.StartsWith(mCommonClassNamespace, StringComparison.Ordinal))
						str = str.Substring(mCommonClassNamespace.Length);
					if (mClasses.Values[index].mClassType == TSDotNetClassTypes.Struct)
						str += structTag;
					else if (mClasses.Values[index].mClassType == TSDotNetClassTypes.Interface)
						str += interfaceTag;
					else if (mClasses.Values[index].mClassType == TSDotNetClassTypes.AbstractClass)
						str += notCreatableTag;
					mDisplayNames.Add(str);
				}
			}

			typeNames = mTypeNames.ToArray();
			displayNames = mDisplayNames.ToArray();
		}

		public TSAssemblyId GetExternalAssemblyId(Int32 index)
		{
			TSAssemblyId assemblyId = null;

			if (index >= 0)
			{
				if (mAllClassTypes.Count > 0)
				{
					lock (this)
					{
                        assemblyId = mExternalAssembliesList[index];
                    }
				}
				else
					assemblyId = mExternalAssembliesList[index];
			}

			return assemblyId;
		}

		public void EnsureAllInfoLoaded()
		{
			if (mAllClassTypes.Count > 0)
			{
				lock (this)
				{
					if (mAllInfoLoaded)
						return;

					for (Int32 i = 0; i < mAllClassTypes.Count; i++)
					{
						if (!mClasses.ContainsKey(mAllClassTypes.Keys[i]))
                        {
                            var retriever = new AssemblyInfoRetriever(mAssembly, this, true);
                            retriever.RetrieveInfoForExportedType(mAllClassTypes.Values[i], null);
                        }
					}

					mAllInfoLoaded = true;
				}
			}
		}
	}
}
