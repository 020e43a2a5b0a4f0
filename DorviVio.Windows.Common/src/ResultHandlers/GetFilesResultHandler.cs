/*
 * Turns a server file-listing response into a GetFilesSoapResult holding a list of ESFileInfo
 * entries. HandleResult accepts a raw string or one of six typed SOAP results, and IsResultString,
 * set in the constructor, picks the parser. The typed path throws SoapHandlerException on a
 * nonzero result code, then copies each entry's fields, skipping the requested folder itself
 * (favorites excepted). The string path checks a version-dependent end-of-list marker, then splits
 * the text into ';'-separated entries of ':'-separated fields. Both paths build RelativePath as
 * storage name, backslash and the path below the storage URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Autofac;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsMobile;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using GalsaRio.Log;
using GalsaRio.Common.Utils;
using DocumentTag = DorviVio.Windows.Common.EsStorage.DocumentTag;

#pragma warning disable CS0612

namespace DorviVio.Windows.Common.ResultHandlers
{
	public class GetFilesResultHandler : SoapResultHandler
	{
		/// <summary>
		/// Read only by the string parser, to choose which end-of-list marker to demand; null is
		/// treated as version 0.0.
		/// </summary>
		System.Version fWsVersion;

		/// <summary>
		/// Marker that must end a string response from a 5.1 web service when CheckEOFL is set.
		/// </summary>
		private static readonly string sEoflMark51 = ";#";
		/// <summary>
		/// Marker that must end a string response from a 5.2 or later web service when CheckEOFL is
		/// set; it is checked and stripped before the 5.1 marker.
		/// </summary>
		private static readonly string sEoflMark = ";##EOFL##";

		/// <summary>
		/// Gets or sets the check EOFL flag.
		/// </summary>
		public bool CheckEOFL { get; set; }
		/// <summary>
		/// True makes HandleResult cast the response to string and parse it as text; false makes it
		/// read the typed result objects.
		/// </summary>
		public bool IsResultString { get; set; }

		string fStorageName;
		string fStorageUrl;
		/// <summary>
		/// Must be non-null, because HandleResult calls ToLower on it in the typed path.
		/// </summary>
		string fRelativePath = "";

		public GetFilesResultHandler(string storageName, string storageUrl, System.Version wsVersion, string relativePath, bool checkEOFL, bool isResString = false)
		{
			fStorageName = storageName;
			fStorageUrl = storageUrl;
			fWsVersion = wsVersion;
			fRelativePath = relativePath;
			CheckEOFL = checkEOFL;
			IsResultString = isResString;
		}

		public override SoapResult HandleResult(object serverResponse)
		{
			var result = new GetFilesSoapResult();
            
			// Any other response type returns at once, before the result list is created.
			if (!typeof(string).IsInstanceOfType(serverResponse) 
				&& !(serverResponse is EsMobile.GetFilesResult) 
				&& !(serverResponse is EsStorage.GetFilesResult)
				&& !(serverResponse is EsStorage.SearchInStorageResult)
                && !(serverResponse is EsSearch.SearchResult)
                && !(serverResponse is EsStorage.GetRecycleBinItemsResult)
				&& !(serverResponse is EsStorage.AddFavoriteItemsResult)
				)
				return result;

			string storageUrl = "";
			if (!string.IsNullOrEmpty(fStorageUrl))
			{
				storageUrl = fStorageUrl;
				if (!storageUrl.EndsWith("\\") && !storageUrl.EndsWith("/"))
					storageUrl += storageUrl.StartsWith("\\") ? "\\" : "/";
			}

            result.Result = new List<Data.ESFileInfo>();

			// A plain string passes the type check above but matches none of the casts here, so
			// with IsResultString false it yields result code -100 and the exception below.
			if (!IsResultString)
			{
				var resultFilesObj = serverResponse as EsMobile.GetFilesResult;
				var resultGetFilesObj = serverResponse as EsStorage.GetFilesResult;
				var resultSearchInStorageObj = serverResponse as EsStorage.SearchInStorageResult;
                var resultSearchObj = serverResponse as EsSearch.SearchResult;
                var resultRecycleBinItems = serverResponse as EsStorage.GetRecycleBinItemsResult;
				var resultFavoriteItems = serverResponse as EsStorage.AddFavoriteItemsResult;

                // The first non-null typed result supplies the code; -100 means the response
                // matched none of them.
                int resultCode = resultFilesObj?.ResultCode ?? resultGetFilesObj?.ResultCode ?? resultSearchInStorageObj?.ResultCode ?? resultSearchObj?.ResultCode ?? resultRecycleBinItems?.ResultCode ?? resultFavoriteItems?.ResultCode ?? -100;
				if (resultCode != 0)
				{
					// AddFavoriteItemsResult has no entry in this chain, so for it the message
					// falls back to EsOptionsPropertiesToString of the whole response.
					string statusError = resultFilesObj?.ErrorMessage ?? resultGetFilesObj?.ErrorMessage ?? resultSearchInStorageObj?.ErrorMessage ?? resultSearchObj?.ErrorMessage ?? resultRecycleBinItems?.ErrorMessage ?? serverResponse.EsOptionsPropertiesToString();
                    string statusDetail = resultFilesObj?.ErrorDetails ?? resultGetFilesObj?.ErrorDetails ?? resultSearchInStorageObj?.ErrorDetails ?? resultSearchObj?.ErrorDetails ?? resultRecycleBinItems?.ErrorDetails ?? serverResponse.EsOptionsPropertiesToString();

                    throw new SoapHandlerException($"-1100;Error calling GetFiles3/GetFileChangesInLastXSeconds3: {statusError}\nCode: {resultCode}\nDetails: {statusDetail}", resultCode, statusError, statusDetail);
				}

				string fileUrl = fRelativePath.ToLower();
				if (!string.IsNullOrEmpty(storageUrl) && !fileUrl.StartsWith(storageUrl.ToLower()))
					fileUrl = storageUrl.ToLower() + fileUrl;

                if (resultFilesObj != null)
				{
					result.LastEventId = resultFilesObj.LastEventId;

					var resultData = resultFilesObj.Result;
					Logger.LogD("Results count - " + (resultData?.Length.ToString() ?? "<null>"));
					if (resultData != null)
						for (int i = 0; i < resultData.Length; i++)
						{
							var fileInfo = resultData[i];
						
							var serverFile = new Data.ESFileInfo();
							// Decoding errors are ignored, so the entry is still processed with
							// ServerPath left unset.
							try
							{
								serverFile.ServerPath = WebUtility.HtmlDecode(fileInfo.fileUrl);
							}
							catch
							{
							}

							// Case-insensitive match against the requested folder: that entry is
							// skipped, all others are kept.
							if (!serverFile.ServerPath.ToLower().Equals(fileUrl))
							{
								// The size is parsed from its string form; anything unparsable
								// becomes 0.
								serverFile.ServerSize = long.TryParse(fileInfo.fileSize.ToString(), out long size) ? size : 0;
								serverFile.ServerTime = fileInfo.lastModificationTime.DateTimeToUnixTimestamp();
								serverFile.WasDeleted = fileInfo.isDeleted;
								serverFile.AFSNewUrl = fileInfo.newFileUrl;
								serverFile.IsComplete = true;
								serverFile.IsFolder = fileInfo.isDirectory;
								serverFile.Owner = fileInfo.owner;
								serverFile.FileName = fileInfo.fileName;
								serverFile.ServerCreationTime= fileInfo.creationTime.DateTimeToUnixTimestamp() ;
								serverFile.EventTime = fileInfo.eventTime;
								serverFile.EventId = fileInfo.eventId;
								serverFile.CheckedOutLock = fileInfo.Locked;
								serverFile.CheckOutBy = fileInfo.CheckedOutBy;
								serverFile.ModifiedBy = fileInfo.ModifiedBy;
								serverFile.IsShared = fileInfo.IsShared;
								serverFile.IsSharedAsDrive = fileInfo.IsSharedAsDrive;
								serverFile.VersionsCount = fileInfo.VersionsNumber;
								serverFile.ViewSupportStatus = (EsStorage.ViewSupportStatus)fileInfo.ViewSupportStatus;
								if (!string.IsNullOrEmpty(fStorageName) && !string.IsNullOrEmpty(fStorageUrl))
								{
									// IsComplete was just set to true, so this holds for every
									// entry that reaches here.
									if (serverFile.IsComplete || !string.IsNullOrEmpty(serverFile.ServerPath))
									{
										serverFile.RelativePath = serverFile.ServerPath.Substring(storageUrl.Length);
										if (storageUrl.EndsWith("/"))
											serverFile.RelativePath = serverFile.RelativePath.Replace("/", "\\");
										serverFile.RelativePath = fStorageName + "\\" +
																  serverFile.RelativePath;
									}
								}

								result.Result.Add(serverFile);
							}
						}
				}
				else if (resultGetFilesObj != null || resultSearchInStorageObj != null || resultFavoriteItems != null)
				{
					// Only GetFilesResult carries LastEventId; for search and favorites results it
					// stays null.
					result.LastEventId = resultGetFilesObj?.LastEventId;

					// Exactly one of the three casts is non-null here, so this picks that object's
					// entry array.
					EsStorage.ESFileInfo[] resultData = resultGetFilesObj != null ? resultGetFilesObj.Result : resultSearchInStorageObj != null ? resultSearchInStorageObj.Result : resultFavoriteItems.Result;
                    int? eventId = resultGetFilesObj?.LastEventId;
					Logger.LogD("Results count - " + (resultData?.Length.ToString() ?? "<null>"));
					if (resultData != null)
					{
						for (int i = 0; i < resultData.Length; i++)
						{
							var fileInfo = resultData[i];

							var serverFile = new Data.ESFileInfo();
							try
							{
								serverFile.ServerPath = WebUtility.HtmlDecode(fileInfo.fileUrl);
								serverFile.OldServerPath = WebUtility.HtmlDecode(fileInfo.oldFileUrl);
							}
							catch
							{
							}

							// Favorites entries are kept even when they match the requested
							// folder's URL.
							if (!serverFile.ServerPath.ToLower().Equals(fileUrl) || resultFavoriteItems != null)
							{
								serverFile.ServerSize = long.TryParse(fileInfo.fileSize.ToString(), out long size) ? size : 0;
								serverFile.ServerTime = fileInfo.lastModificationTime.DateTimeToUnixTimestamp();
								// An entry counts as deleted if either its flag is set or its
								// tracked action is Delete.
								serverFile.WasDeleted = fileInfo.isDeleted || fileInfo.Action == EsStorage.TrackAction.Delete;
								serverFile.WasRenamed = fileInfo.Action == EsStorage.TrackAction.Rename;
								serverFile.AFSNewUrl = fileInfo.newFileUrl;
								serverFile.IsComplete = true;
								serverFile.IsFolder = fileInfo.isDirectory;
								serverFile.Owner = fileInfo.owner;
								serverFile.FileName = fileInfo.fileName;
								serverFile.ServerCreationTime = fileInfo.creationTime.DateTimeToUnixTimestamp();
								serverFile.EventTime = fileInfo.eventTime;
								// A positive per-entry id wins; otherwise the batch LastEventId is
								// used if present. Example: eventId 0 with LastEventId 57 gives
								// 57; with no LastEventId the entry's own 0 stays.
								serverFile.EventId = fileInfo.eventId > 0 ? fileInfo.eventId : eventId.HasValue ? eventId.Value : fileInfo.eventId;
								serverFile.CheckedOutLock = fileInfo.Locked;
								serverFile.CheckOutBy = fileInfo.CheckedOutBy;
								serverFile.ModifiedBy = fileInfo.ModifiedBy;
								serverFile.IsShared = fileInfo.IsShared;
								serverFile.IsSharedAsDrive = fileInfo.IsSharedAsDrive;
								serverFile.VersionsCount = fileInfo.VersionsNumber;
								serverFile.ViewSupportStatus = fileInfo.ViewSupportStatus;
								serverFile.FRFolderStatus = fileInfo.FileRequestFolderStatus;
								serverFile.Tags = fileInfo.Tags?.ToList();
                                serverFile.FavoriteId = fileInfo.FavoriteId;
								serverFile.TrackChangesReferenceId = fileInfo.TrackChangesReferenceId;
								serverFile.WorkflowReferenceId = fileInfo.WorkflowReferenceId;
								serverFile.WorkflowPermissionReferenceId = fileInfo.WorkflowPermissionReferenceId;
								serverFile.IsEditOnlineSupported = fileInfo.IsEditOnlineSupported;
                                if (!string.IsNullOrEmpty(fStorageName))
								{
                                    if (serverFile.IsComplete && !string.IsNullOrEmpty(serverFile.ServerPath))
									{
										serverFile.RelativePath = serverFile.ServerPath.Substring(storageUrl.Length);
										if (storageUrl.EndsWith("/"))
											serverFile.RelativePath = serverFile.RelativePath.Replace("/", "\\");
										serverFile.RelativePath = fStorageName + "\\" + serverFile.RelativePath;
									}
                                    if (serverFile.WasRenamed && !string.IsNullOrEmpty(serverFile.OldServerPath))
									{
										serverFile.OldRelativePath = serverFile.OldServerPath.Substring(storageUrl.Length);
										if (storageUrl.EndsWith("/"))
											serverFile.OldRelativePath = serverFile.OldRelativePath.Replace("/", "\\");
										serverFile.OldRelativePath = fStorageName + "\\" + serverFile.OldRelativePath;
										serverFile.OldFileName = serverFile.OldRelativePath.Substring(serverFile.OldRelativePath.LastIndexOf("\\") + 1);
									}
								}

								result.Result.Add(serverFile);
							}
						}
					}
                }
				else if (resultSearchObj != null)
				{
                    // Search entries carry no deletion flag, tracked action or event id, so those
                    // fields are not set in this branch.
                    EsSearch.SearchFileInfo[] resultData = resultSearchObj.Result;
					Logger.LogD("Results count - " + (resultData?.Length.ToString() ?? "<null>"));
					if (resultData != null)
					{
                        for (int i = 0; i < resultData.Length; i++)
						{
                            EsSearch.SearchFileInfo fileInfo = resultData[i];

							var serverFile = new Data.ESFileInfo();
							try
							{
								serverFile.ServerPath = WebUtility.HtmlDecode(fileInfo.fileUrl);
								serverFile.OldServerPath = WebUtility.HtmlDecode(fileInfo.oldFileUrl);
							}
							catch
							{
							}

							if (!serverFile.ServerPath.ToLower().Equals(fileUrl))
							{
								serverFile.ServerSize = long.TryParse(fileInfo.fileSize.ToString(), out long size) ? size : 0;
								serverFile.ServerTime = fileInfo.lastModificationTime.DateTimeToUnixTimestamp();
								serverFile.AFSNewUrl = fileInfo.newFileUrl;
								serverFile.IsComplete = true;
								serverFile.IsFolder = fileInfo.isDirectory;
								serverFile.Owner = fileInfo.owner;
								serverFile.FileName = fileInfo.fileName;
								serverFile.ServerCreationTime = fileInfo.creationTime.DateTimeToUnixTimestamp();
								serverFile.EventTime = fileInfo.eventTime;
								serverFile.CheckedOutLock = fileInfo.Locked;
								serverFile.CheckOutBy = fileInfo.CheckedOutBy;
								serverFile.ModifiedBy = fileInfo.ModifiedBy;
								serverFile.IsShared = fileInfo.IsShared;
								serverFile.IsSharedAsDrive = fileInfo.IsSharedAsDrive;
								serverFile.VersionsCount = fileInfo.VersionsNumber;
								serverFile.ViewSupportStatus = (EsStorage.ViewSupportStatus)fileInfo.ViewSupportStatus;
								// Converts the search service's nullable status into the storage
								// enum, keeping null as null.
								serverFile.FRFolderStatus = fileInfo.FileRequestFolderStatus != null ? (EsStorage.UploadRequestStatus?)fileInfo.FileRequestFolderStatus.GetValueOrDefault() : null;
								serverFile.FavoriteId = fileInfo.FavoriteId;
								serverFile.IsEditOnlineSupported = fileInfo.IsEditOnlineSupported;
								// Search tags are a separate type and are copied field by field
								// into storage DocumentTag objects.
								serverFile.Tags = fileInfo.Tags?.ToList()?.ConvertAll(t => new DocumentTag { CategoryId = t.CategoryId, CategoryName = t.CategoryName, DocumentsCount = t.DocumentsCount, Id = t.Id, IsActive = t.IsActive, IsDefault = t.IsDefault, Name = t.Name, PolicyId = t.PolicyId, PolicyName = t.PolicyName });
								if (!string.IsNullOrEmpty(fStorageName))
								{
									if (serverFile.IsComplete && !string.IsNullOrEmpty(serverFile.ServerPath))
									{
										serverFile.RelativePath = serverFile.ServerPath.Substring(storageUrl.Length);
										if (storageUrl.EndsWith("/"))
											serverFile.RelativePath = serverFile.RelativePath.Replace("/", "\\");
										serverFile.RelativePath = fStorageName + "\\" + serverFile.RelativePath;
									}
									if (serverFile.WasRenamed && !string.IsNullOrEmpty(serverFile.OldServerPath))
									{
										serverFile.OldRelativePath = serverFile.OldServerPath.Substring(storageUrl.Length);
										if (storageUrl.EndsWith("/"))
											serverFile.OldRelativePath = serverFile.OldRelativePath.Replace("/", "\\");
										serverFile.OldRelativePath = fStorageName + "\\" + serverFile.OldRelativePath;
										serverFile.OldFileName = serverFile.OldRelativePath.Substring(serverFile.OldRelativePath.LastIndexOf("\\") + 1);
									}
								}

								result.Result.Add(serverFile);
							}
						}
					}
				}
				else if (resultRecycleBinItems != null)
				{
                    EsStorage.RBFileInfo[] resultData = resultRecycleBinItems.Result;
					Logger.LogD("RB Results count - " + (resultData?.Length.ToString() ?? "<null>"));
					if (resultData != null)
					{
						for (int i = 0; i < resultData.Length; i++)
						{
							var fileInfo = resultData[i];

							// Recycle-bin entries use RBFileInfo, which the result list accepts as
							// ESFileInfo and which adds the deletion-specific fields set below.
							var serverFile = new Data.RBFileInfo();
							try
							{
								serverFile.ServerPath = WebUtility.HtmlDecode(fileInfo.fileUrl);
								serverFile.OldServerPath = WebUtility.HtmlDecode(fileInfo.oldFileUrl);
							}
							catch
							{
							}

							if (!serverFile.ServerPath.ToLower().Equals(fileUrl))
							{
								serverFile.ServerSize = long.TryParse(fileInfo.fileSize.ToString(), out long size) ? size : 0;
								serverFile.ServerTime = fileInfo.lastModificationTime.DateTimeToUnixTimestamp();
								serverFile.WasDeleted = fileInfo.isDeleted || fileInfo.Action == EsStorage.TrackAction.Delete;
								serverFile.WasRenamed = fileInfo.Action == EsStorage.TrackAction.Rename;
								serverFile.AFSNewUrl = fileInfo.newFileUrl;
								serverFile.IsComplete = true;
								serverFile.IsFolder = fileInfo.isDirectory;
								serverFile.Owner = fileInfo.owner;
								serverFile.FileName = fileInfo.fileName;
								serverFile.ServerCreationTime = fileInfo.creationTime.DateTimeToUnixTimestamp();
								serverFile.EventTime = fileInfo.eventTime;
								serverFile.CheckedOutLock = fileInfo.Locked;
								serverFile.CheckOutBy = fileInfo.CheckedOutBy;
								serverFile.ModifiedBy = fileInfo.ModifiedBy;
								serverFile.IsShared = fileInfo.IsShared;
								serverFile.IsSharedAsDrive = fileInfo.IsSharedAsDrive;
								serverFile.VersionsCount = fileInfo.VersionsNumber;
								serverFile.ViewSupportStatus = fileInfo.ViewSupportStatus;
								serverFile.Tags = fileInfo.Tags?.ToList();
								if (!string.IsNullOrEmpty(fStorageName))
								{
									if (serverFile.IsComplete && !string.IsNullOrEmpty(serverFile.ServerPath))
									{
										serverFile.RelativePath = serverFile.ServerPath.Substring(storageUrl.Length);
										if (storageUrl.EndsWith("/"))
											serverFile.RelativePath = serverFile.RelativePath.Replace("/", "\\");
										serverFile.RelativePath = fStorageName + "\\" + serverFile.RelativePath;
									}
									if (serverFile.WasRenamed && !string.IsNullOrEmpty(serverFile.OldServerPath))
									{
										serverFile.OldRelativePath = serverFile.OldServerPath.Substring(storageUrl.Length);
										if (storageUrl.EndsWith("/"))
											serverFile.OldRelativePath = serverFile.OldRelativePath.Replace("/", "\\");
										serverFile.OldRelativePath = fStorageName + "\\" + serverFile.OldRelativePath;
										serverFile.OldFileName = serverFile.OldRelativePath.Substring(serverFile.OldRelativePath.LastIndexOf("\\") + 1);
									}
								}

								// These recycle-bin fields are set after the shared fields and
								// path handling, just before the entry is added.
								serverFile.Suffix = fileInfo.Suffix;
								serverFile.DeleteTime = fileInfo.DeleteTime;
								serverFile.OwnerFullname = fileInfo.OwnerFullName;

								result.Result.Add(serverFile);
							}
						}
					}
				}
			}
			else
			{
				string stringResponse = (string)serverResponse;

#pragma warning disable CA1307
				// A leading "0;" status prefix is removed so it is not parsed as a file entry.
				if (stringResponse.StartsWith("0;"))
					stringResponse = stringResponse.Substring(2);
#pragma warning restore CA1307
					
				// Only major and minor matter. Versions 5.2 and up need ";##EOFL##" at the end,
				// 5.1 needs ";#", and anything lower, including a null version, skips the check.
				System.Version wsVersion = fWsVersion != (System.Version)null ? fWsVersion : new System.Version(0, 0);
				// The versions are compared numerically by their major and minor parts.
				if (CheckEOFL &&
					((new System.Version(wsVersion.Major, wsVersion.Minor) >= new System.Version(5, 2) && !stringResponse.EndsWith(sEoflMark)) ||
					 (wsVersion.Major == 5 && wsVersion.Minor == 1 && !stringResponse.EndsWith(sEoflMark51))))
				{
					// A missing marker means the list may be truncated, so parsing stops and the
					// still-empty result travels with the exception.
					throw new ProcessResultException("-1007;No end of list marker found!", result);
				}

				// Check for 5.2 EOFL marker
				if (CheckEOFL && stringResponse.EndsWith(sEoflMark))
					stringResponse = stringResponse.Remove(stringResponse.Length - sEoflMark.Length);
				else if (CheckEOFL && stringResponse.EndsWith(sEoflMark51))
					stringResponse = stringResponse.Remove(stringResponse.Length - sEoflMark51.Length);

				// Empty entries are dropped, so a trailing ';' left after removing a marker adds
				// no file.
				string[] fileArray =
					stringResponse.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
				Logger.LogI("Results count - " + fileArray.Length);

				foreach (string file in fileArray)
				{
					// Errors are caught per entry: a bad entry is logged and left out while the
					// rest are still parsed.
					try
					{
						string[] fileInfo = file.Split(':');
						Data.ESFileInfo serverFile = null;

						// fileInfo[0] = File name
						if (fileInfo.Length > 0)
						{
							serverFile = new Data.ESFileInfo();
							serverFile.IsComplete = false;

							serverFile.FileName = fileInfo[0];
						}

						// fileInfo[1] = File Server size
						if (fileInfo.Length > 1)
							serverFile.ServerSize = long.TryParse(fileInfo[1], out long size) ? size : 0;


						// fileInfo[2] = File Server time
						if (fileInfo.Length > 2)
							serverFile.ServerTime = long.TryParse(fileInfo[2], out long time) ? time : 0;

						// fileInfo[3] = Folder flag
						if (fileInfo.Length > 3)
							serverFile.IsFolder = fileInfo[3] == "D";

						// fileInfo[4] = Owner
						if (fileInfo.Length > 4)
							serverFile.Owner = fileInfo[4];

						// fileInfo[5] = Server path
						// fileInfo[6] = Deleted file flag
						// fileInfo[7] = New URL in AFS
						if (fileInfo.Length > 5)
						{							
							serverFile.ServerPath = fileInfo[5];
							serverFile.IsComplete = true;

							if (fileInfo.Length > 6)
							{
								int i = 6;

								// The two pieces are joined back when the second is not the
								// deleted flag "true", the join does not end in ':' and it starts
								// with the storage URL. The joined path is then unescaped, and the
								// index moves past the extra field.
								string combinedServerUrl = fileInfo[5] + ":" + fileInfo[6];
								if (fileInfo[6] != "true" && !combinedServerUrl.EndsWith(":") &&
									combinedServerUrl.ToLower().StartsWith(storageUrl.ToLower()))
								{
									serverFile.ServerPath = Uri.UnescapeDataString(combinedServerUrl);
									i++;
								}

								// Lowercasing before the check lets "True" through too;
								// bool.TryParse accepts either case.
								if (fileInfo.Length > i && fileInfo[i].ToLower() == "true")
									serverFile.WasDeleted = bool.TryParse(fileInfo[i], out bool deleted) ? deleted : false;

								i++;
								if (fileInfo.Length > i)
								{
									serverFile.AFSNewUrl = fileInfo[i];

									if (fileInfo.Length > i + 1)
									{
										// The new AFS URL can be split by ':' the same way, so it
										// is rejoined with the next field if the result starts
										// with the storage URL.
										string combinedNewUrl = fileInfo[i] + ":" + fileInfo[i + 1];
										if (!combinedNewUrl.EndsWith(":") &&
											combinedNewUrl.ToLower().StartsWith(storageUrl.ToLower()))
										{
											serverFile.AFSNewUrl = combinedNewUrl;
										}
									}
								}
							}
						}

						if (serverFile != null)
						{
							if (!string.IsNullOrEmpty(fStorageName))
							{
								// A path shorter than the storage URL makes Substring throw; the
								// catch below then logs it and drops the entry.
								if (serverFile.IsComplete || !string.IsNullOrEmpty(serverFile.ServerPath))
								{
									serverFile.RelativePath = serverFile.ServerPath.Substring(storageUrl.Length);
									if (storageUrl.EndsWith("/"))
										serverFile.RelativePath = serverFile.RelativePath.Replace("/", "\\");
									serverFile.RelativePath = fStorageName + "\\" + serverFile.RelativePath;
								}
							}

							result.Result.Add(serverFile);
						}
					}
					catch (Exception ex)
					{
						Logger.LogE(ex);
					}

				}
			}

			// Logs how many entries the chosen parser produced.
			Logger.LogI("Parsed files count - " + (result == null || result.Result == null ? "<null>":result.Result.Count.ToString() ?? ""));
			return result;
		}
	}
}
