/*
 * Hosts ASP.NET in a separate application domain, created once by ApplicationHost and shared by
 * all tests. Get sends a GET for Default.aspx. PostBack builds a url-encoded body from a page's
 * hidden inputs plus the given fields. Both go through Host.Process, which runs a Request through
 * HttpRuntime and waits for it to end. Process keeps the request's Page, so later property reads
 * on Host can inspect it. Host is a MarshalByRefObject, so its members run in the hosted domain
 * and see that domain's statics, such as Anthem.Manager.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;

namespace Tests
{
    /// <summary>
    /// Serves the example's Default.aspx, copied into the test output, from ASP.NET hosted in
    /// this process.
    /// </summary>
    public static class ExampleSite
    {
        /// <summary>
        /// Lazy creates the host on first use only, and every test reuses it.
        /// </summary>
        private static readonly Lazy<Host> host = new Lazy<Host>(() =>
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // ASP.NET looks for the host's assembly in the site's bin folder only.
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            // Copies every assembly in the output folder into bin, overwriting any earlier copies.
            foreach (string dll in Directory.GetFiles(dir, "*.dll"))
                File.Copy(dll, Path.Combine(dir, "bin", Path.GetFileName(dll)), true);
            // The returned object is a proxy to a Host living in the new domain.
            return (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", dir);
        });

        public static Host Host
        {
            get { return host.Value; }
        }

        public static string Get(string query)
        {
            return Host.Process(query, null);
        }

        /// <summary>
        /// Posts the form of a page back as a browser would: its hidden fields and the given fields.
        /// </summary>
        public static string PostBack(string page, params string[] fields)
        {
            StringBuilder body = new StringBuilder();
            // Matches only hidden inputs written in the order type, name, id, value; values are
            // sent as they appear in the HTML.
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                body.Append(hidden.Groups[1].Value + "=" + HttpUtility.UrlEncode(hidden.Groups[2].Value) + "&");
            // Fields come in name and value pairs. An odd count throws on fields[i + 1], and names
            // are not encoded.
            for (int i = 0; i < fields.Length; i += 2)
                body.Append(fields[i] + "=" + HttpUtility.UrlEncode(fields[i + 1]) + "&");
            // A non-null body makes the request a POST.
            return Host.Process("", Encoding.UTF8.GetBytes(body.ToString()));
        }
    }

    public class Host : MarshalByRefObject
    {
        private Page lastPage;

        public string Process(string query, byte[] body)
        {
            StringWriter output = new StringWriter();
            Request request = new Request(query, output, body);
            HttpRuntime.ProcessRequest(request);
            // Waits up to one minute for EndOfRequest to set Done. After a timeout it returns
            // whatever output was written.
            request.Done.WaitOne(TimeSpan.FromMinutes(1));
            // Kept for PanelUpdateAfterCallBack, which reads the page after the request has
            // finished.
            lastPage = request.Page;
            return output.ToString();
        }

        public bool IncludePageScripts
        {
            get { return Anthem.Manager.IncludePageScripts; }
            set { Anthem.Manager.IncludePageScripts = value; }
        }

        /// <summary>
        /// UpdateAfterCallBack of the panel on the page that the last request ran.
        /// </summary>
        public bool PanelUpdateAfterCallBack
        {
            // Throws if the last request had no Page or the page has no control with id panel.
            get { return ((Anthem.Panel)lastPage.FindControl("panel")).UpdateAfterCallBack; }
        }

        public override object InitializeLifetimeService()
        {
            // A null lifetime lease keeps the cached proxy usable for the whole test run.
            return null;
        }
    }

    internal class Request : SimpleWorkerRequest
    {
        private readonly byte[] body;

        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public Page Page;

        /// <summary>
        /// Every request targets Default.aspx; the query is passed without a leading question mark.
        /// </summary>
        public Request(string query, TextWriter output, byte[] body) : base("Default.aspx", query, output)
        {
            this.body = body;
        }

        public override string GetHttpVerbName()
        {
            // A null body means GET. An empty array still means POST.
            return body == null ? "GET" : "POST";
        }

        public override string GetKnownRequestHeader(int index)
        {
            // Tells ASP.NET to parse the body as form fields, with its length taken from the body
            // bytes.
            if (body != null && index == HeaderContentType)
                return "application/x-www-form-urlencoded";
            if (body != null && index == HeaderContentLength)
                return body.Length.ToString();
            return base.GetKnownRequestHeader(index);
        }

        public override byte[] GetPreloadedEntityBody()
        {
            return body;
        }

        public override void FlushResponse(bool finalFlush)
        {
            // Records the page handler while HttpContext.Current still belongs to this request.
            if (HttpContext.Current != null && HttpContext.Current.Handler is Page)
                Page = (Page)HttpContext.Current.Handler;
            base.FlushResponse(finalFlush);
        }

        public override void EndOfRequest()
        {
            // Done is set after the base call, so Process reads the output only once the request
            // has finished.
            base.EndOfRequest();
            Done.Set();
        }
    }
}
