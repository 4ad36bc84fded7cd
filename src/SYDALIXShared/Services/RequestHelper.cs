/*
 * Sends a request through ServiceRequest and turns the reply body into T: the raw text when T is
 * string, XmlSerializer output when isxml is set, else Json.NET output after a shape check. The
 * HTTP status is not checked, so error replies are parsed like successful ones.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Xml;
using System.Xml.Serialization;
using SYDALIXShared.Models;
using Newtonsoft.Json;

namespace SYDALIXShared.Services
{
    public class RequestHelper
	{
        /// <summary>
        /// Returns response object; expected Type of T
        /// usage: response<Any Class object>(params);
        /// </summary>
        /// <returns>The response.</returns>
        /// <param name="ReqParams">Req parameters.</param>
        public static T GetResponse<T>(RequestParams ReqParams, bool isxml = false)
        {
            try
            {
                // A null ReqParams makes this null, so the StatusCode read below throws.
                HttpResponseMessage response = ServiceRequest.GetResponse(ReqParams);
                if (response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
                {
                    System.Console.WriteLine("Request time out : " + response.StatusCode);
                }

                //Getting back
                string resp = response.Content.ReadAsStringAsync().Result;

                if (typeof(T).Equals(typeof(string)))
                {
                    return (T)Convert.ChangeType(resp, typeof(T));
                }

                string responseString = "";
                if (isxml)
                {
                    // A reply holding a DTD makes the XmlReader below throw, since DTD processing
                    // is prohibited.
                    var serializer = new XmlSerializer(typeof(T));
                    using (TextReader reader = new StringReader(resp))
                    using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        return (T)serializer.Deserialize(xmlReader);
                    }
                }
                else
                {
                    responseString = resp;
                    // Only the first and last characters are checked after trimming: a body of
                    // {...} padded with spaces passes, while an empty body or plain text throws
                    // Invalid Json.
                    if (responseString.Trim().IsValidJson())
                    {
                        return JsonConvert.DeserializeObject<T>(responseString);
                    }
                    else
                    {
                        throw new Exception("Invalid Json");
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
