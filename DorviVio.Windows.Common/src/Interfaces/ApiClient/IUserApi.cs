using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.SoapResults;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IUserApi"/>.
    /// </summary>
    public interface IUserApi
    {
        /// <summary>
        /// Gets the Default Settings.
        /// </summary>
        /// <returns>The result of the async operation <see cref="Task{Policy}"/></returns>
        Task<Policy> GetDefaultSettings();

        /// <summary>
        /// Gets the AccountStatus.
        /// </summary>
        /// <returns>The result of the async operation <see cref="Task{GetAccountStatusSoapResult}"/></returns>
        Task<GetAccountStatusSoapResult> GetAccountStatus();

        /// <summary>
        /// The Singout.
        /// </summary>
        /// <returns>The result of the async operation <see cref="Task{YesNoSoapResult}"/></returns>
        Task<YesNoSoapResult> Singout();

        /// <summary>
        /// Gets all document tags
        /// </summary>
        /// <returns>A task of <see cref="Task{SoapResult{IEnumerable{DocumentTagCategory}}}"/></returns>
        Task<SoapResult<IEnumerable<DocumentTagCategory>>> GetAllDocumentTags();
    }
}
