using System;

namespace DorviVio.Windows.Common.Exceptions
{
    /// <summary>
    /// Represents an error that occurs during a file operation.
    /// </summary>
    public class FileOperationException : Exception
    {
        /// <summary>
        /// Gets the <see cref="EsShare2.OperationStatus"/> associated with the exception.
        /// </summary>
        public EsShare2.OperationStatus Status { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileOperationException"/> class with a specified <see cref="EsShare2.OperationStatus"/> and error message.
        /// </summary>
        /// <param name="status">The <see cref="EsShare2.OperationStatus"/> associated with this exception.</param>
        /// <param name="message">The message that describes the exception.</param>
        public FileOperationException(EsShare2.OperationStatus status, string message) : base(message)
        {
            this.Status = status;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileOperationException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="status">The <see cref="EsShare2.OperationStatus"/> associated with this exception.</param>
        /// <param name="message">The message that describes the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        public FileOperationException(EsShare2.OperationStatus status, string message, Exception innerException) : base(message, innerException)
        {
            this.Status = status;
        }
    }

    /// <summary>
    /// Represents the exception that is thrown when the file operation does not complete in the specified time.
    /// </summary>
    public class FileOperationWaitingTimeoutException : FileOperationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileOperationWaitingTimeoutException"/> class with a specified <see cref="EsShare2.OperationStatus"/> and error message.
        /// </summary>
        /// <param name="status">The <see cref="EsShare2.OperationStatus"/> associated with this exception.</param>
        /// <param name="message">The message that describes the exception.</param>
        public FileOperationWaitingTimeoutException(EsShare2.OperationStatus status, string message) : base(status, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileOperationWaitingTimeoutException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="status">The <see cref="EsShare2.OperationStatus"/> associated with this exception.</param>
        /// <param name="message">The message that describes the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        public FileOperationWaitingTimeoutException(EsShare2.OperationStatus status, string message, Exception innerException) : base(status, message, innerException)
        {
        }
    }
}
