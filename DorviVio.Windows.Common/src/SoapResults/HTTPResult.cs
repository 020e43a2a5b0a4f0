/*
 * Base for results read from plain HTTP responses. XmlInclude lets XmlSerializer handle
 * DownloadFileResult and UploadFileResult wherever HTTPResult is declared. Read picks a reader
 * only when the content type is set and ContentLength is positive. It tries "text/xml" before
 * "application/json" and returns null otherwise. An unknown length (ContentLength -1) therefore
 * gives null without reading the body. Both readers log any failure and return null instead of
 * throwing.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using GalsaRio.Common.Utils;

using GalsaRio.Log;

namespace DorviVio.Windows.Common.SoapResults
{
    [XmlInclude(typeof(DownloadFileResult))]
    [XmlInclude(typeof(UploadFileResult))]
    public class HTTPResult
    {
        public int ResultCode { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorDetails { get; set; }

        public static T Read<T>(HttpWebResponse response) where T: class
        {
            var sContentType = response.ContentType;
            long lContentLength = response.ContentLength;
            if ((sContentType != null) && (lContentLength > 0))
            {
                if (sContentType.Contains("text/xml"))
                {
                    return ReadXml<T>(response);
                }

                if (sContentType.Contains("application/json"))
                {
                    return ReadJson<T>(response);
                }

                return default;
            }

            return default;
        }

        public static T ReadXml<T>(HttpWebResponse response) where T: class
        {
            try
            {
                Encoding enc = null;
                try
                {
                    // ContentEncoding is tried first, then CharacterSet. If ContentEncoding holds
                    // a non-text name, for example "gzip", GetEncoding throws and the empty catch
                    // leaves enc null. In that case CharacterSet is not tried.
                    enc = !string.IsNullOrEmpty(response.ContentEncoding) ? 
                        Encoding.GetEncoding(response.ContentEncoding) : !string.IsNullOrEmpty(response.CharacterSet) ? Encoding.GetEncoding(response.CharacterSet) : null;
                }
                catch { }

                // Any error while deserializing is caught below, logged, and turned into a null
                // result.
                var result = XmlUtil.DeserializeFromStream<T>(response.GetResponseStream(), enc);
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return default;
        }

        public static T ReadJson<T>(HttpWebResponse response) where T: class
        {
            try
            {
                Encoding enc = null;
                try
                {
                    enc = !string.IsNullOrEmpty(response.ContentEncoding) ?
                        Encoding.GetEncoding(response.ContentEncoding) : !string.IsNullOrEmpty(response.CharacterSet) ? Encoding.GetEncoding(response.CharacterSet) : null;
                }
                catch { }

                // Deserializes by streaming through Newtonsoft's JsonTextReader. Both readers are
                // disposed when the result is returned.
                var serializer = new Newtonsoft.Json.JsonSerializer();
                using (var sr = new StreamReader(response.GetResponseStream()))
                {
                    using (var reader = new JsonTextReader(sr))
                    {
                        var result = serializer.Deserialize<T>(reader);
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return default;
        }
    }
}
