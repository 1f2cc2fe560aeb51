using System;

namespace NationalInstruments.InstrumentFramework.AALCSharpWrapper
{
    /// <summary>
    /// Exception when a AAL Returns error.
    /// </summary>
    [Serializable]
    internal class SfpAalException : InvalidOperationException, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SfpAalException" /> class.
        /// </summary>
        public SfpAalException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SfpAalException" /> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public SfpAalException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SfpAalException" /> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception, or a null reference if no inner exception is specified.
        /// </param>
        public SfpAalException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SfpAalException" /> class.
        /// </summary>
        /// <param name="errorCode">The error code representing the error.</param>
        /// <param name="message">The message that describes the error.</param>
        public SfpAalException(int errorCode, string message)
            : base(message)
        {
            // Only this constructor sets ErrorCode; every other constructor leaves it at zero, so
            // zero cannot be told apart from an error code that was never given.
            this.ErrorCode = errorCode;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SfpAalException" /> class with serialized data.
        /// </summary>
        /// <param name="info">
        /// The SerializationInfo that holds the serialized object data about the exception being
        /// thrown.
        /// </param>
        /// <param name="context">
        /// The StreamingContext that contains contextual information about the source
        /// or destination.
        /// </param>
        protected SfpAalException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The error code representing the Aal Error
        /// </summary>
        public int ErrorCode { get; private set; }
    }
}
