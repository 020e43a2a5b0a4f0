using DorviVio.Windows.Common.SoapResults;
using System;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IOperationsApi"/>.
    /// </summary>
    public interface IOperationsApi
    {
        /// <summary>
        /// Gets the operation status.
        /// </summary>
        /// <param name="operationId">The operationId <see cref="Guid"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{GetOperationStatusSoapResult}"/></returns>
        Task<GetOperationStatusSoapResult> GetOperation(Guid operationId);

        /// <summary>
        /// Cancels the operation.
        /// </summary>
        /// <param name="operationId">The operationId <see cref="Guid"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{YesNoSoapResult}"/></returns>
        Task<YesNoSoapResult> CancelOperation(Guid operationId);

        /// <summary>
        /// Gets the Operation result.
        /// </summary>
        /// <param name="operationId">The operationId<see cref="Guid"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{GetOperationResultSoapResult}"/></returns>
        Task<GetOperationResultSoapResult> GetOperationResult(Guid operationId);
    }
}
