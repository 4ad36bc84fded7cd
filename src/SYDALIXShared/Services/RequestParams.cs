/*
 * One request's URL, verb, body format, extra headers and body, consumed by ServiceRequest.
 */
using System.Collections.Generic;

namespace SYDALIXShared.Services
{
	public class RequestParams
	{
		public string Url { get; set; }
		public eHttpMethod Method { get; set; }
		public eContentType ContentType { get; set; }
		public Dictionary<string, string> AdditionalHeaders { get; set; }
		public object PostData { get; set; }
	}
}
