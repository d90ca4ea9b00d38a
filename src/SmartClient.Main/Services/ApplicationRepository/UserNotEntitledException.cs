using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace PrideMex.ApplicationRepository.Exceptions
{
    /// <summary>
    /// This exception is thrown when a user does not have entitlement to execute an 
    /// application.
    /// </summary>
    [Serializable]
    public class UserNotEntitledException : ApplicationException, ISerializable
    {
        internal UserNotEntitledException()
        {
        }

        /// <summary>
        /// Constructor to deserialize an exception.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected UserNotEntitledException(
            SerializationInfo info,
            StreamingContext context
            )
            : base(info, context)
        {
        }

        /// <summary>
        /// Set the object into its serialized representation.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        public override void GetObjectData(
            SerializationInfo info,
            StreamingContext context
            )
        {
            base.GetObjectData(info, context);
        }
    }
}
