/*
 * Fills help strings on assembly, class, struct and member info objects from the XML documentation
 * file at mHelpFilePath. Each entry method sets the object's loaded flag first, so the object is
 * processed once, and then works down through its members. The XPathDocument is loaded on the
 * first lookup, and a dictionary from each member's name attribute to its navigator is built once.
 * A lookup runs an XPath query instead when the index is missing or lacks the name.
 * SafeGetNodeText flattens an element's text, cref targets and name attributes into one string
 * with collapsed whitespace.
 */
using System;
using System.Xml.XPath;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace DotNetAdapterManagedSupport
{
	class XmlCommentReader
	{
		private string mHelpFilePath;
		private XPathDocument mDoc;
		private Dictionary<string, XPathNavigator> mMemberNavigatorIndex;

		public XmlCommentReader(string helpFilePath)
		{
			mHelpFilePath = helpFilePath;
			mDoc = null;
			mMemberNavigatorIndex = null;
		}

		public void LoadAllTSAssemblyInfoHelpStrings(TSAssemblyInfo tsAssemblyInfo)
		{
			if (!tsAssemblyInfo.mHelpStringsLoaded)
			{
				// The flag is set before any loading. A repeated call returns at once, and the
				// class and struct loaders also check their own flags.
				tsAssemblyInfo.mHelpStringsLoaded = true;
				foreach (TSClassInfo tsClassInfo in tsAssemblyInfo.mClasses.Values)
				{
					LoadTSClassInfoHelpStrings(tsClassInfo);
				}
				foreach (TSStructDefInfo tsStructDefInfo in tsAssemblyInfo.mStructDefs.Values)
				{
					LoadTSStructDefInfoHelpStrings(tsStructDefInfo);
				}
			}
		}
		
		public void LoadTSClassInfoHelpStrings(TSClassInfo tsClassInfo)
		{
			if (!tsClassInfo.mHelpStringsLoaded)
			{
				tsClassInfo.mHelpStringsLoaded = true;
				// Class Help
				XPathNavigator helpXPathNavigator = GetNavigatorIfPossible(tsClassInfo.mHelpStringMemberName);
				tsClassInfo.mHelpStringMemberName = null; // Of no further use.  Help for this class is loaded now.
				if (helpXPathNavigator != null)
				{
					// SafeGetNodeText returns an empty string when there is no summary element, so
					// a class with no documentation gets an empty help string, not null.
					String summaryString = SafeGetNodeText(helpXPathNavigator, "summary");
					tsClassInfo.mHelpString = summaryString;
				}
				// Props, Fields, and Methods Help
				foreach (TSMemberInfo tsMemberInfo in tsClassInfo.mMembers.Values)
				{
					LoadTSMemberInfoHelpStrings(tsMemberInfo);
				}
			}
		}

		public void LoadTSStructDefInfoHelpStrings(TSStructDefInfo tsStructDefInfo)
		{
			if (!tsStructDefInfo.mHelpStringsLoaded)
			{
				tsStructDefInfo.mHelpStringsLoaded = true;
				foreach (TSMemberInfo tsMemberInfo in tsStructDefInfo.mFields.Values)
				{
					LoadTSMemberInfoHelpStrings(tsMemberInfo);
				}
			}
		}

		private void LoadTSMemberInfoHelpStrings(TSMemberInfo tsMemberInfo)
		{
			XPathNavigator helpXPathNavigator = GetNavigatorIfPossible(tsMemberInfo.mHelpStringMemberName);
			tsMemberInfo.mHelpStringMemberName = null; // Of no further use.  Help for this member is loaded now.
			if (helpXPathNavigator != null)
			{
				tsMemberInfo.mHelpString = SafeGetNodeText(helpXPathNavigator, "summary");
				// Return-value help is read only for methods that have a return value object.
				if (tsMemberInfo.mMemberType == TSDotNetMemberTypes.Method && tsMemberInfo.mReturnValue != null)
				{
					String returnValueString = SafeGetNodeText(helpXPathNavigator, "returns");
					tsMemberInfo.mReturnValue.mHelpString = returnValueString;
				}
				// For setter member types, parameter 0 is skipped and keeps its help string. All
				// other member types start at index 0.
				int firstParameterIndex = (tsMemberInfo.mMemberType == TSDotNetMemberTypes.SetProperty || tsMemberInfo.mMemberType == TSDotNetMemberTypes.SetField) ? 1 : 0;
				int parameterEndIndex = tsMemberInfo.mParameters.Count;
				for (int parameterIndex = firstParameterIndex; parameterIndex < parameterEndIndex; parameterIndex++)
				{
					TSParameterInfo tsParameterInfo = tsMemberInfo.mParameters[parameterIndex];
					tsParameterInfo.mHelpString = SafeGetParameterText(helpXPathNavigator, tsParameterInfo.mName);
				}
			}
		}

		private XPathDocument GetDocumentIfPossible() // Not ReadOnly
		{
			if (mDoc == null)
			{
				// With an empty path or a missing file, null is returned and mDoc stays null, so
				// the next lookup checks the file again.
				if (!String.IsNullOrEmpty(mHelpFilePath) && File.Exists(mHelpFilePath))
				{
					try
					{
						mDoc = new XPathDocument(mHelpFilePath, XmlSpace.Preserve);
					}
					catch (Exception e)
					{
						// Errors from loading or parsing the XML propagate to the caller of the
						// Load methods.
						throw e;
					}
				}
			}
			return mDoc;
		}

		private XPathNavigator GetNavigatorIfPossible(string memberName) // Not ReadOnly
		{
			XPathNavigator xpathNavigator = null;
			if (!String.IsNullOrEmpty(memberName))
			{
				XPathDocument document = GetDocumentIfPossible();
				if (document != null)
				{
					BuildMemberNavigatorIndexIfNeeded(document);
					// The index stays null when the document has no /doc/members children, and
					// then every lookup goes through the XPath query.
					if ((mMemberNavigatorIndex == null) || !mMemberNavigatorIndex.TryGetValue(memberName, out xpathNavigator))
					{
						string xPathString = string.Format("/doc/members/member[@name = '{0}']", memberName);
						xpathNavigator = document.CreateNavigator().SelectSingleNode(xPathString);
					}
				}
			}
			return xpathNavigator;
		}

		private void BuildMemberNavigatorIndexIfNeeded(XPathDocument document) // Not ReadOnly
		{
			if (mMemberNavigatorIndex == null)
			{
				XPathNavigator navigator = document.CreateNavigator();
				// The walk goes from the root to doc, then to members, then to its first child. If
				// any step fails, no index is stored, and the walk is tried again on the next
				// lookup.
				if ((navigator != null) && navigator.MoveToChild("doc", String.Empty) && navigator.MoveToChild("members", String.Empty) && navigator.MoveToFirstChild())
				{
					mMemberNavigatorIndex = new Dictionary<string, XPathNavigator>();
					do
					{
						// GetAttribute returns an empty string when the attribute is absent, so
						// nodes without a name are left out.
						string memberName = navigator.GetAttribute("name", String.Empty);
						if (!String.IsNullOrEmpty(memberName))
						{
							try
							{
								// CreateNavigator clones the current position, so the stored
								// navigator stays on this member while the loop moves on. With
								// duplicate names, the first entry is kept.
								mMemberNavigatorIndex.Add(memberName, navigator.CreateNavigator());
							}
							catch (ArgumentException)
							{
								// Build index of all unique members, don't generate exceptions from duplicates.
								// Microsoft BCL xml comments have the same member comment listed more than once.
							}
						}
					} while (navigator.MoveToNext());
				}
			}
		}

		private static string SafeGetSummaryText(XPathNavigator helpXPathNavigator)
		{
			return SafeGetNodeText(helpXPathNavigator, "summary");
		}

		private static string SafeGetReturnValueText(XPathNavigator helpXPathNavigator)
		{
			return SafeGetNodeText(helpXPathNavigator, "returns");
		}

		private static string SafeGetParameterText(XPathNavigator methodOrPropertyHelpXPathNavigator, string parameterName)
		{
			if (methodOrPropertyHelpXPathNavigator != null)
			{
				// If no param element matches, SelectSingleNode gives null and SafeGetNodeText
				// returns an empty string.
				XPathNavigator parameterHelpXPathNavigator = methodOrPropertyHelpXPathNavigator.SelectSingleNode(string.Format("param[@name = '{0}']", parameterName));
				return SafeGetNodeText(parameterHelpXPathNavigator, null);
			}
			else
			{
				return string.Empty;
			}
		}

		private static String SafeGetNodeText(XPathNavigator xpathNavigator, String subNodeName)
		{
			String helpText = string.Empty;
			if (xpathNavigator != null)
			{
				// The clone means the caller's navigator is never moved.
				XPathNavigator subXPathNavigator = xpathNavigator.CreateNavigator();
				// With a null or empty subNodeName, the given node's own children are read. A
				// named child that is missing yields an empty string.
				if (!String.IsNullOrEmpty(subNodeName) && !subXPathNavigator.MoveToChild(subNodeName, String.Empty))
				{
					return string.Empty;
				}
				if (subXPathNavigator.MoveToFirstChild())
				{
					do
					{
						if (subXPathNavigator.NodeType == XPathNodeType.Text || subXPathNavigator.NodeType == XPathNodeType.Whitespace || subXPathNavigator.NodeType == XPathNodeType.SignificantWhitespace)
						{
							helpText = helpText + subXPathNavigator.Value;
						}
						else if (subXPathNavigator.NodeType == XPathNodeType.Element && subXPathNavigator.Name == "see" && subXPathNavigator.MoveToAttribute("cref", string.Empty))
						{
							string referenceValue = subXPathNavigator.Value;
							if (!String.IsNullOrEmpty(referenceValue))
							{
								switch (referenceValue[0])
								{
								case 'N':
								case 'T':
								case 'M':
								case 'P':
								case 'F':
								case 'E':
									// A kind prefix is removed, so "T:System.String" adds
									// "System.String". A cref of a single letter is added
									// unchanged.
									if (referenceValue.Length >= 2 && referenceValue[1] == ':')
									{
										helpText = helpText + referenceValue.Substring(2);
									}
									else
									{
										helpText = helpText + referenceValue;
									}
									break;
								default:
									helpText = helpText + referenceValue;
									break;
								}
							}
							// The navigator must be back on the element so that MoveToNext steps
							// through siblings and not attributes.
							subXPathNavigator.MoveToParent(); // undo MoveToAttribute
						}
						else if (subXPathNavigator.NodeType == XPathNodeType.Element && (subXPathNavigator.MoveToAttribute("name", string.Empty) || subXPathNavigator.MoveToAttribute("langword", string.Empty)))
						{
							helpText = helpText + subXPathNavigator.Value; // paramref, typeparamref, see langword
							subXPathNavigator.MoveToParent(); // undo MoveToAttribute
						}
						else if (subXPathNavigator.NodeType == XPathNodeType.Element)
						{
							// Other elements are read recursively through their own children.
							helpText = helpText + SafeGetNodeText(subXPathNavigator, null); // c, para and the like: their text
						}
					} while (subXPathNavigator.MoveToNext());
				}
			}
			// Runs of whitespace collapse to one space and the ends are trimmed. For example, "a\n
			// b " becomes "a b".
			return Regex.Replace(helpText, @"\s+", " ").Trim();
		}
	}
}
