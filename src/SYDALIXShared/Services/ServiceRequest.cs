/*
 * Builds and sends one HTTP request from a RequestParams and returns the raw reply. Each call
 * makes its own HttpClient with a 30 second limit, copies the extra headers, and adds a body only
 * for POST and PUT, shaped by the content type. The send blocks until the reply arrives;
 * RequestHelper then reads and parses the body.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SYDALIXShared.Services
{
    public static class ServiceRequest
    {
        /// <summary>
        /// Default Request 
        /// </summary>
        /// <returns>The response.</returns>
        /// <param name="ReqParams">Req parameters.</param>
        public static HttpResponseMessage GetResponse(RequestParams ReqParams)
        {
            if (ReqParams != null)
            {
                using (HttpClient client = new HttpClient())
                {
                    // 30000 ms is 30 seconds; a slower reply faults the send, and Result surfaces
                    // that as an AggregateException.
                    client.Timeout = TimeSpan.FromMilliseconds(30000);


                    // getHttpMethod returns null for an unknown verb, and this constructor throws
                    // ArgumentNullException on a null method.
                    HttpRequestMessage request = new HttpRequestMessage(getHttpMethod(ReqParams.Method), ReqParams.Url);


                    if (ReqParams.AdditionalHeaders != null && ReqParams.AdditionalHeaders.Count() > 0)
                    {
                        foreach (var item in ReqParams.AdditionalHeaders)
                        {
                           // Headers.Add validates names, so a content header such as Content-Type
                           // throws here; such headers belong on request.Content.
                           request.Headers.Add(item.Key, item.Value);
                        }
                    }

                    // GET and DELETE send no body even when PostData is set.
                    switch (ReqParams.Method)
                    {
                        case eHttpMethod.POST:
                        case eHttpMethod.PUT:
                            {
                                // A content type other than JSON, TEXT or FORMDATA leaves the POST
                                // or PUT with no body.
                                switch (ReqParams.ContentType)
                                {
                                    case eContentType.JSON:
                                        {
                                            //This part fixed the issue when sending not null properties of object
                                            var jsonSettings = new JsonSerializerSettings()
                                            {
                                                //So "null" will not be serialized...!
                                                NullValueHandling = NullValueHandling.Ignore,
                                                ContractResolver = new CamelCasePropertyNamesContractResolver()
                                            };

                                            // Nulls are dropped and names camel-cased, so UserName
                                            // set to a and Description left null serialise as
                                            // {"userName":"a"}.
                                            var json = JsonConvert.SerializeObject(ReqParams.PostData, Newtonsoft.Json.Formatting.None, jsonSettings);
                                            // StringContent sets Content-Type to application/json
                                            // with charset utf-8.
                                            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                                            break;
                                        }
                                    case eContentType.TEXT:
                                        {
                                            // PostData must not be null here, since ToString is
                                            // called on it.
                                            request.Content = new StringContent(ReqParams.PostData.ToString(), Encoding.UTF8, "text/plain");
                                            break;
                                        }
                                    case eContentType.FORMDATA:
                                        {
                                            try
                                            {
                                                // Only an exact Dictionary<string, string> is sent
                                                // as a form. Any other type leaves the request with
                                                // no body; missing post data throws to the caller.
                                                if (ReqParams.PostData.GetType().Equals(typeof(System.Collections.Generic.Dictionary<string, string>)))
                                                {
                                                    // The type check above already passed, so this cast
                                                    // yields the same dictionary; its pairs are encoded
                                                    // as key=value joined by &, e.g. a=1&b=2.
                                                    System.Collections.Generic.Dictionary<string, string> pdict = ReqParams.PostData as System.Collections.Generic.Dictionary<string, string>;
                                                    if (pdict != null)
                                                        request.Content = new FormUrlEncodedContent(pdict);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                throw;
                                            }
                                            break;
                                        }
                                }
                                break;
                            }
                        case eHttpMethod.GET:
                            break;
                        case eHttpMethod.DELETE:
                            break;
                    }

                    try
                    {
                        // Without a completion option SendAsync buffers the whole body, so
                        // RequestHelper can still read it after this using disposes the client.
                        HttpResponseMessage response =  client.SendAsync(request).Result;
                        return response;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            // Reached only when ReqParams is null; no request is sent.
            return null;
        }

        /// <summary>
        /// Maps the app's verb enum to HttpMethod; any other value gives null.
        /// </summary>
        private static HttpMethod getHttpMethod(eHttpMethod method)
        {
            switch (method)
            {
                case eHttpMethod.GET:
                    return HttpMethod.Get;
                case eHttpMethod.POST:
                    return HttpMethod.Post;
                case eHttpMethod.PUT:
                    return HttpMethod.Put;
                case eHttpMethod.DELETE:
                    return HttpMethod.Delete;
                default:
                    return null;
            }
        }
    }
}
