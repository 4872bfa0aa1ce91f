/*
 * Records an assembly's load-failure message chain and the UTC time of creation, so that callers
 * can treat the record as stale shortly afterward.
 */
using System;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Lifetime;

namespace DotNetAdapterManagedSupport
{
	class TSAssemblyWithLoadFailureInfo
	{
		public TSAssemblyId mAssemblyId;
		public string mErrorMessage;
		public DateTime mTimeRecordCreated;

		public TSAssemblyWithLoadFailureInfo(TSAssemblyId assemblyId, Exception e)
		{
			mAssemblyId = assemblyId;
			mErrorMessage = e.Message;
			Exception exceptionInner = e.InnerException;
			if (exceptionInner != null)
			{
				// Each inner exception's message is added on its own line, from the outermost to
				// the innermost.
				do
				{
					mErrorMessage = mErrorMessage + "\n" + exceptionInner.Message;
				} while ((exceptionInner = exceptionInner.InnerException) != null);
			}
			mTimeRecordCreated = DateTime.UtcNow;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool InfoIsOutOfDate()
		{
			TimeSpan recordAge = DateTime.UtcNow - mTimeRecordCreated;
			double totalSeconds = recordAge.TotalSeconds;
			// A negative age means the clock went backwards. Either case counts as out of date.
			// For example, an age of 1.5 s gives 1.5 > 1.0, so the result is true.
			return totalSeconds > 1.0 || totalSeconds < 0.0;
		}
	}
}
