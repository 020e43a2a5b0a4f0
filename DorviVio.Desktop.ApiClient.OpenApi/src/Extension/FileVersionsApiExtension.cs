/*
 * Turns a file-versions API result into app VersionModel objects, one for each entry in Result, in
 * order.
 */
using DorviVio.Desktop.ApiClient.Model.Versions;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using System.Collections.Generic;
using System.Linq;

namespace DorviVio.Desktop.ApiClient.OpenApi.Extension
{
    public static class FileVersionsApiExtension
    {
        /// <summary>
        /// Created and Modified are read through DateTimeOffset.DateTime, which drops the offset
        /// and keeps the clock time. For example, 10:00+02:00 becomes 10:00 with Kind Unspecified.
        /// </summary>
        public static IEnumerable<VersionModel> ToVersionModel(this GetDriveFileVersionsResult apiResult)
        {
            return apiResult.Result
                            .ToList()
                            .ConvertAll(v => new VersionModel(
                                v.Version,
                                v.Created.DateTime,
                                v.Modified.DateTime,
                                v.Size,
                                v.Owner,
                                v.Notes,
                                v.IsCurrent,
                                v.IsCheckedOut)
                            );
        }
    }
}
