/*
 * Fills an ESFileInfo from a file-metadata reply, which can be one of four typed service results
 * or a semicolon-separated string. A reply of an unrecognized type returns a result whose Result
 * is null. Recognized replies always carry an ESFileInfo, even when only error fields end up set.
 * A typed result that reports failure throws a SoapHandlerException instead of returning an error
 * code. A typed result that reports success without a payload comes back as error -6 with the
 * ESFileInfo left blank.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using System;
using DorviVio.Windows.Common.EsStorage;
using System.Net;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Data;
using GalsaRio.Common.Utils;
using ESFileInfo = DorviVio.Windows.Common.Data.ESFileInfo;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetFileInfoResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            GetFileInfoSoapResult result = new GetFileInfoSoapResult();

            // Decides between the string parser and the typed branches below; a null reply is not
            // a string.
            Boolean isStringRes = typeof(String).IsInstanceOfType(serverResponse);
            // Unqualified GetFileInfoResult, CheckInOutFileResult and CreateDocumentResult resolve
            // through the usings above, while the mobile variant is named explicitly, because both
            // namespaces can hold similarly named types.
            if (!isStringRes && !(serverResponse is EsMobile.GetFileInfoResult) && !(serverResponse is CheckInOutFileResult) && !(serverResponse is GetFileInfoResult) && !(serverResponse is CreateDocumentResult))
                return result;

            // Attached before parsing, so error replies of a recognized type still return a
            // non-null, mostly default ESFileInfo.
            ESFileInfo serverResult = new ESFileInfo(); ;
            result.Result = serverResult;

            if (!isStringRes)
            {
				if (serverResponse is GetFileInfoResult)
				{
					GetFileInfoResult gr = (GetFileInfoResult)serverResponse;
                    // A failure is raised rather than returned. The exception message starts with
                    // "-1110;", followed by the server message, code and details on separate
                    // lines.
                    if (gr.ResultCode != 0)
                        throw new SoapHandlerException(String.Format("{0};Error calling Storage.GetFileInfo: {1}\nCode: {2}\nDetails: {3}",
                            -1110, gr.ErrorMessage, gr.ResultCode, gr.ErrorDetails), gr.ResultCode, gr.ErrorMessage, gr.ErrorDetails);

                    // A success code with no payload is reported as -6 "File not found." and no
                    // exception is thrown.
                    if (gr.Result == null)
                    {
                        result.ErrorCode = -6;
                        result.ErrorMessage = "File not found.";
                    }
                    else
                    {
						serverResult.AFSNewUrl = gr.Result.newFileUrl;
						serverResult.FileName = gr.Result.fileName;
						serverResult.IsComplete = true;
						serverResult.IsFolder = gr.Result.isDirectory;
						serverResult.ServerSize = gr.Result.fileSize;
						// Server DateTime values are stored as Unix timestamps through
						// DateTimeUtil, the same unit the string format carries directly.
						serverResult.ServerTime = DateTimeUtil.DateTimeToUnixTimestamp( gr.Result.lastModificationTime);
						serverResult.ServerCreationTime = DateTimeUtil.DateTimeToUnixTimestamp(gr.Result.creationTime);
                        // If HTML-decoding the URL throws, the exception is swallowed and
                        // ServerPath keeps its default, while the other fields stay filled.
                        try
                        {
                            serverResult.ServerPath = WebUtility.HtmlDecode(gr.Result.fileUrl);
                        }
                        catch { }
						serverResult.Owner = gr.Result.owner;
						serverResult.WasDeleted = false;
						serverResult.CheckedOutLock = gr.Result.Locked;
						serverResult.CheckOutBy = gr.Result.CheckedOutBy;
                    }
				}
                else if (serverResponse is EsMobile.GetFileInfoResult)
                {
                    EsMobile.GetFileInfoResult gr = (EsMobile.GetFileInfoResult)serverResponse;
                    if (gr.ResultCode != 0)
                        throw new SoapHandlerException(String.Format("{0};Error calling GetFileInfo3: {1}\nCode: {2}\nDetails: {3}",
                            -1110, gr.ErrorMessage, gr.ResultCode, gr.ErrorDetails), gr.ResultCode, gr.ErrorMessage, gr.ErrorDetails);

                    if (gr.Result == null)
                    {
                        result.ErrorCode = -6;
                        result.ErrorMessage = "File not found.";
                    }
                    else
                    {
                        serverResult.AFSNewUrl = gr.Result.newFileUrl;
                        serverResult.FileName = gr.Result.fileName;
                        serverResult.IsComplete = true;
                        serverResult.IsFolder = gr.Result.isDirectory;
                        serverResult.ServerSize = gr.Result.fileSize;
                        serverResult.ServerTime = DateTimeUtil.DateTimeToUnixTimestamp(gr.Result.lastModificationTime);
                        serverResult.ServerCreationTime = DateTimeUtil.DateTimeToUnixTimestamp(gr.Result.creationTime);
                        try
                        {
                            serverResult.ServerPath = WebUtility.HtmlDecode(gr.Result.fileUrl);
                        }
                        catch { }
                        serverResult.Owner = gr.Result.owner;
                        serverResult.WasDeleted = false;
                        serverResult.CheckedOutLock = gr.Result.Locked;
						serverResult.CheckOutBy = gr.Result.CheckedOutBy;
                    }
                }
                else if (serverResponse is EsStorage.CheckInOutFileResult)
				{
					EsStorage.CheckInOutFileResult gr = (EsStorage.CheckInOutFileResult)serverResponse;
					// A checkout counts as successful only when the code is 0 and Result is true;
					// code 0 with Result false still throws.
					if (gr.ResultCode != 0 || !gr.Result)
						throw new SoapHandlerException(String.Format("{0};Error calling CheckOutFile: {1}\nCode: {2}\nDetails: {3}",
							-1110, gr.ErrorMessage, gr.ResultCode, gr.ErrorDetails), gr.ResultCode, gr.ErrorMessage, gr.ErrorDetails);

					// When the checkout succeeds but returns no file info, the file is reported as
					// locked with code -6.
					if (gr.FileInfo == null)
					{
						result.ErrorCode = -6;
						result.ErrorMessage = "File is locked.";
					}
					else
					{
						serverResult.AFSNewUrl = gr.FileInfo.newFileUrl;
						serverResult.FileName = gr.FileInfo.fileName;
						serverResult.IsComplete = true;
						serverResult.IsFolder = gr.FileInfo.isDirectory;
						serverResult.ServerSize = gr.FileInfo.fileSize;
						serverResult.ServerTime = DateTimeUtil.DateTimeToUnixTimestamp(gr.FileInfo.lastModificationTime);
						serverResult.ServerCreationTime = DateTimeUtil.DateTimeToUnixTimestamp(gr.FileInfo.creationTime);
                        try
                        {
                            serverResult.ServerPath = WebUtility.HtmlDecode(gr.FileInfo.fileUrl);
                        }
                        catch { }
						serverResult.Owner = gr.FileInfo.owner;
						serverResult.WasDeleted = false;
						serverResult.CheckedOutLock = gr.FileInfo.Locked;
						serverResult.CheckOutBy = gr.FileInfo.CheckedOutBy;
                    }
				}
                else if (serverResponse is CreateDocumentResult)
                {
                    // A created document follows the same rules as a checkout: it throws on
                    // failure, reports -6 when FileInfo is null, and otherwise maps FileInfo field
                    // by field.
                    EsStorage.CreateDocumentResult gr = (EsStorage.CreateDocumentResult)serverResponse;
                    if (gr.ResultCode != 0 || !gr.Result)
                        throw new SoapHandlerException(String.Format("{0};Error calling CheckOutFile: {1}\nCode: {2}\nDetails: {3}",
                            -1110, gr.ErrorMessage, gr.ResultCode, gr.ErrorDetails), gr.ResultCode, gr.ErrorMessage, gr.ErrorDetails);

                    if (gr.FileInfo == null)
                    {
                        result.ErrorCode = -6;
                        result.ErrorMessage = "File is locked.";
                    }
                    else
                    {
                        serverResult.AFSNewUrl = gr.FileInfo.newFileUrl;
                        serverResult.FileName = gr.FileInfo.fileName;
                        serverResult.IsComplete = true;
                        serverResult.IsFolder = gr.FileInfo.isDirectory;
                        serverResult.ServerSize = gr.FileInfo.fileSize;
                        serverResult.ServerTime = DateTimeUtil.DateTimeToUnixTimestamp(gr.FileInfo.lastModificationTime);
                        serverResult.ServerCreationTime = DateTimeUtil.DateTimeToUnixTimestamp(gr.FileInfo.creationTime);
                        try
                        {
                            serverResult.ServerPath = WebUtility.HtmlDecode(gr.FileInfo.fileUrl);
                        }
                        catch { }
						serverResult.Owner = gr.FileInfo.owner;
						serverResult.WasDeleted = false;
						serverResult.CheckedOutLock = gr.FileInfo.Locked;
						serverResult.CheckOutBy = gr.FileInfo.CheckedOutBy;
                    }
                }
			}
            else
            {
                String responseString = (string)serverResponse;
                // Expected layout is code;name;size;time;type;owner;path. For example
                // "0;a.txt;2048;1000;F;owner;/x%20y" gives 7 fields, so the reply is a file named
                // a.txt, 2048 bytes, time 1000, at path "/x y".
                String[] oneLineResults = responseString.Split(";".ToCharArray());
                // Seven or more fields are read as file data, and the leading code field is
                // ignored; any fields after the seventh are ignored too.
                if (oneLineResults.Length > 6)
                {
                    String fileName = oneLineResults[1];
                    // long.Parse throws on a non-numeric size or time, and that exception escapes
                    // the handler.
                    long serverSize = long.Parse(oneLineResults[2]);
                    long serverTime = long.Parse(oneLineResults[3]);
                    // Only an exact "D" marks a folder; any other value means a file.
                    Boolean isFolder = oneLineResults[4] == "D";
                    String owner = oneLineResults[5];
                    String pathOnServer = oneLineResults[6];
                    // Only %20 is decoded; other percent-escapes stay as they are in the path.
                    pathOnServer = pathOnServer.Replace("%20", " ");

                    serverResult.AFSNewUrl = String.Empty;
                    serverResult.FileName = fileName;
                    serverResult.IsComplete = true;
                    serverResult.IsFolder = isFolder;
                    serverResult.ServerSize = serverSize;
                    serverResult.ServerTime = serverTime;
                    // The string format has no creation time, so -1 is stored; the checkout fields
                    // are not set on this path.
                    serverResult.ServerCreationTime = -1;
                    serverResult.ServerPath = pathOnServer;
                    serverResult.Owner = owner;
                    serverResult.WasDeleted = false;
                }
                else if (oneLineResults.Length > 2)
                {
                    int i = -9;
                    // TryParse writes 0 to i when it fails, so a non-numeric code ends as 0, not
                    // -9.
                    int.TryParse(oneLineResults[0], out i);
                    result.ErrorCode = i;
                    result.ErrorMessage = oneLineResults[1];
                    result.ErrorDetails = oneLineResults[2];
                }
            }

            return result;
        }
    }
}
