// Stand-in for the vendor's PBX web API: not the PBX. It serves the requests that the add-in's
// QuavaNorAPI and QuavaNorFaxAPI send, over HttpListener on localhost, for the accounts in the
// file named on its command line, one a line: username password user domain area-code fax,fax.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace PbxServer
{
    public static class Program
    {
        static string[][] accounts;
        static readonly Dictionary<string, string[]> tokens = new Dictionary<string, string[]>();
        static readonly Dictionary<string, List<Dictionary<string, string>>> books = new Dictionary<string, List<Dictionary<string, string>>>();
        static readonly Encoding bytes = Encoding.GetEncoding(28591);
        /// <summary>Each call placed, as "user@domain number".</summary>
        public static readonly List<string> Calls = new List<string>();
        public static readonly string FaxFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "faxes");

        static void Main(string[] args)
        {
            Start(args[0], args.Length > 1 ? int.Parse(args[1]) : 8088);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string accountsFile, int port)
        {
            accounts = File.ReadAllLines(accountsFile).Select(l => l.Split(' ')).Where(a => a.Length == 6).ToArray();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("PBX stand-in on http://localhost:{0}/ with {1} accounts", port, accounts.Length);
            new Thread(() => { while (true) Serve(listener.GetContext()); }) { IsBackground = true }.Start();
        }

        static void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            var p = new NameValueCollection(request.QueryString);
            if ((request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
                p.Add(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body.ToArray())));
            var route = request.HttpMethod + " " + request.Url.AbsolutePath.Trim('/');
            var account = accounts.FirstOrDefault(a => a[0] == p["username"]);
            var book = Book(p["domain"] + "/" + p["user"]);
            var matches = book.Where(c => c["first"] == p["first"] && c["last"] == p["last"]).ToList();
            var contact = matches.FirstOrDefault();
            string[] caller;
            tokens.TryGetValue((request.Headers["Authorization"] ?? "").Replace("Bearer ", ""), out caller);
            int status = 200;
            object reply = null;
            if (route == "POST token")
            {
                if (account == null || account[1] != p["password"]) status = 401;
                else
                {
                    var token = Guid.NewGuid().ToString("N");
                    tokens[token] = account;
                    reply = new { access_token = token };
                }
            }
            else if (route == "GET users")
            {
                if (account == null) status = 404;
                else reply = new { user = account[2], domain = account[3], area_code = account[4] };
            }
            else if (caller == null) status = 401;
            else if (route == "GET contacts") reply = matches;
            else if (route == "POST contacts")
            {
                book.Add(contact = p.AllKeys.ToDictionary(k => k, k => p[k]));
                contact["action"] = "create";
                reply = contact;
            }
            else if (route == "PUT contacts" && contact != null)
                foreach (var key in p.AllKeys) contact[key] = p[key];
            else if (route == "POST calls" && !string.IsNullOrEmpty(p["number"]))
            {
                Calls.Add(p["user"] + "@" + p["domain"] + " " + p["number"]);
                Console.WriteLine("call from {0}@{1} to {2}", p["user"], p["domain"], p["number"]);
                reply = new { success = true };
            }
            else if (route == "GET faxes") reply = accounts.Where(a => a[3] == p["domain"]).SelectMany(a => a[5].Split(','));
            else if (route == "POST faxes") reply = SaveFax(p, bytes.GetString(body.ToArray()), request.ContentType);
            else status = 404;
            Console.WriteLine("{0} {1}", status, route);
            var answer = Encoding.UTF8.GetBytes(reply == null ? "" : new JavaScriptSerializer().Serialize(reply));
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        static List<Dictionary<string, string>> Book(string key)
        {
            if (!books.ContainsKey(key)) books[key] = new List<Dictionary<string, string>>();
            return books[key];
        }

        /// <summary>Saves the file of a multipart/form-data upload in FaxFolder.</summary>
        static object SaveFax(NameValueCollection p, string body, string contentType)
        {
            var boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9);
            var part = body.Substring(body.IndexOf(boundary) + boundary.Length);
            var name = part.Substring(part.IndexOf("filename=\"") + 10);
            var file = Path.Combine(FaxFolder, DateTime.Now.Ticks + "-" + Path.GetFileName(name.Remove(name.IndexOf('"'))));
            var start = part.IndexOf("\r\n\r\n") + 4;
            Directory.CreateDirectory(FaxFolder);
            File.WriteAllBytes(file, bytes.GetBytes(part.Substring(start, part.IndexOf("\r\n" + boundary) - start)));
            Console.WriteLine("fax from {0} to {1} ({2}): {3}", p["caller_id"], p["number"], p["domain"], file);
            return new { success = true, file };
        }
    }
}
