using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.SoapResults;
using System;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Soap
{
  /// <summary>
  /// The share and manage members the v12 service answers with the calls it has.
  /// </summary>
  public partial class ShareSoapHandler
  {
    /// <summary>
    /// The preview link of a shared-in file: the share handler url with Preview=true.
    /// </summary>
    public Task<StringSoapResult> GetPreviewUrl(int shareItemId, string relPath)
    {
      return Task.Run(() => new StringSoapResult { Result = GetThumbnailUrl(true, shareItemId, relPath) });
    }

    /// <summary>
    /// Shares the folder at relPath as a managed storage named driveName.
    /// </summary>
    public Task<YesNoSoapResult> UpdateShareStorage(string driveName, string relPath, StorageType storageType, ShareStorageRecipient[] recipients,
      DateTime? expiry, int capacity, bool autoDelete, int? parentId, bool isOtp, long maxFileSize, int[] documentTags)
    {
      return Task.Run(() => ShareStorage(driveName, relPath, storageType, recipients, expiry, capacity, autoDelete, parentId, isOtp, maxFileSize, documentTags));
    }
  }
}
