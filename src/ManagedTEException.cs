/*
 * Exception that carries an integer engine error code that survives serialization. GetObjectData
 * stores the code under a fixed key, and the protected deserialization constructor reads it back
 * before the object is used.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DotNetAdapterManagedSupport
{
    // An exception that carries an engine error code.
    [Serializable]
    public class ManagedTEException : Exception, ISerializable
    {
        private int mErrorCode;

        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        protected ManagedTEException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key must match the one written in GetObjectData exactly, or GetInt32 throws a
            // SerializationException and the exception cannot be rebuilt.
            mErrorCode = info.GetInt32("ManagedTEException.mErrorCode");
        }

        public ManagedTEException(string description, int errorCode, Exception innerException)
            : base(description, innerException)
        {
            mErrorCode = errorCode;
        }

        public ManagedTEException(string description, int errorCode)
            : base(description)
        {
            mErrorCode = errorCode;
        }

        public int ErrorCode
        {
            get { return mErrorCode; }
        }

        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The code is written before the base data, and both are needed for the
            // deserialization constructor to restore the full exception.
            info.AddValue("ManagedTEException.mErrorCode", mErrorCode);
            base.GetObjectData(info, context);
        }
    }
}
