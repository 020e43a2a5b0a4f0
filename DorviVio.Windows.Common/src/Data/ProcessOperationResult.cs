/*
 * Reports an operation's text result, whether it has finished, and its id. The id stays Guid.Empty
 * unless one is supplied.
 */
using System;

namespace DorviVio.Windows.Common.Data
{
    public class ProcessOperationResult
    {
        /// <summary>
        /// Chains to the main constructor with a null result and no id.
        /// </summary>
        public ProcessOperationResult(bool isFinished)
            : this(null, isFinished)
        {
        }

        public string Result { get; set; }

        public bool IsFinished { get; set; }

        public Guid OperationId { get; set; } = Guid.Empty;

        public ProcessOperationResult(string result, bool isFinished, Guid? operationId = null)
        {
            this.Result = result;
            this.IsFinished = isFinished;
            // A null operationId leaves OperationId at its Guid.Empty initializer.
            if (operationId != null)
            {
                this.OperationId = (Guid)operationId;
            }
        }
    }
}
