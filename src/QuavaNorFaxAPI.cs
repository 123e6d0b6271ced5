using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;

namespace BellaRex
{
    /// <summary>The PBX's fax service, through the same web API as QuavaNorAPI.</summary>
    public class QuavaNorFaxAPI
    {
        /// <summary>Uploads the file as a fax to the number; false when the server refuses it.</summary>
        public bool Send(string number, string file, string callerId, string domain)
        {
            try
            {
                using (var client = QuavaNorAPI.Client())
                {
                    client.QueryString = new NameValueCollection { { "domain", domain }, { "number", number }, { "caller_id", callerId } };
                    client.UploadFile("faxes", "POST", file);
                }
                return true;
            }
            catch (WebException ex) when (ex.Response != null) { return false; }
        }

        public List<string> GetFaxNumbers(string domain)
        {
            return QuavaNorAPI.Read<List<string>>(QuavaNorAPI.Request("GET", "faxes", "domain", domain));
        }
    }
}
