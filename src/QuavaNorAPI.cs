/*
 * Wraps the PBX's HTTP API. Client builds a WebClient from the skyApiUrl and skyToken settings,
 * Request sends flat name/value pairs through it and returns the reply text, and Read turns that
 * JSON into the small reply classes declared here; QuavaNorFaxAPI reuses all three. GetToken and
 * GetUserDomain turn an HTTP error reply into null and Call turns one into false, while the
 * contact methods let every WebException reach the caller. Because every request takes its address
 * and token from Settings.Default at the moment it is sent, logging in means storing the token
 * there before the later calls.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace BellaRex
{
    public class TokenResponse
    {
        public string access_token;
    }

    public class UserDomain
    {
        public string user;
        public string domain;
        public string area_code;
    }

    public class PbxContact
    {
        public string action;
    }

    /// <summary>
    /// The PBX web API at the skyApiUrl setting. Every request after login carries skyToken.
    /// </summary>
    public class QuavaNorAPI
    {
        /// <summary>
        /// Sends a request with the name/value pairs in the query (GET) or as a form, and gives the
        /// reply's body. A refusal throws a WebException that holds the response.
        /// </summary>
        internal static string Request(string method, string path, params string[] pairs)
        {
            var values = new NameValueCollection();
            // The pairs alternate name and value, so ("domain","d","user","u") gives domain=d and
            // user=u. An odd count throws IndexOutOfRangeException when the last name has no
            // value.
            for (int i = 0; i < pairs.Length; i += 2)
                values.Add(pairs[i], pairs[i + 1]);
            using (var client = Client())
            {
                // Any method other than GET sends the values as a form-urlencoded body.
                // UploadValues returns the raw bytes, which are decoded here as UTF-8.
                if (method != "GET") return Encoding.UTF8.GetString(client.UploadValues(path, method, values));
                client.QueryString = values;
                return client.DownloadString(path);
            }
        }

        internal static WebClient Client()
        {
            var client = new WebClient { BaseAddress = Properties.Settings.Default.skyApiUrl, Encoding = Encoding.UTF8 };
            // Before login skyToken is empty, so the token request itself goes out with no
            // Authorization header.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.skyToken))
                client.Headers[HttpRequestHeader.Authorization] = "Bearer " + Properties.Settings.Default.skyToken;
            return client;
        }

        internal static T Read<T>(string json)
        {
            return new JavaScriptSerializer().Deserialize<T>(json);
        }

        public TokenResponse GetToken(string username, string password)
        {
            // The filter turns only failures that carry an HTTP reply, such as a 401, into null. A
            // failure with no response, such as a refused connection, still throws.
            try { return Read<TokenResponse>(Request("POST", "token", "username", username, "password", password)); }
            catch (WebException ex) when (ex.Response != null) { return null; }
        }

        public UserDomain GetUserDomain(string username)
        {
            try { return Read<UserDomain>(Request("GET", "users", "username", username)); }
            catch (WebException ex) when (ex.Response != null) { return null; }
        }

        public List<PbxContact> ReadContact(string domain, string user, string first, string last)
        {
            // With no catch, an error reply or unreadable JSON reaches the caller as an exception.
            return Read<List<PbxContact>>(Request("GET", "contacts", "domain", domain, "user", user, "first", first, "last", last));
        }

        public string ContactCreate(string domain, string user, string first, string last, string home, string mobile, string business, string email)
        {
            return Request("POST", "contacts", "domain", domain, "user", user, "first", first, "last", last, "home", home, "mobile", mobile, "business", business, "email", email);
        }

        public string ContactUpdate(string domain, string user, string first, string last, string home, string mobile, string business, string email)
        {
            return Request("PUT", "contacts", "domain", domain, "user", user, "first", first, "last", last, "home", home, "mobile", mobile, "business", business, "email", email);
        }

        /// <summary>Asks the PBX to call the number from skyUser at skyDomain; false when refused.</summary>
        public static bool Call(string number)
        {
            try
            {
                // The reply body is ignored, so any status that WebClient does not treat as an
                // error counts as a placed call.
                Request("POST", "calls", "domain", Properties.Settings.Default.skyDomain, "user", Properties.Settings.Default.skyUser, "number", number);
                return true;
            }
            catch (WebException ex) when (ex.Response != null) { return false; }
        }
    }
}
