// Stand-in for the GData .NET client (not the real client): the members of Google.GData.Client that
// PicasaDataSource calls. Requests go over HTTP to the stand-in server that the environment variable
// BACKEND_STANDIN_URL names (default http://127.0.0.1:5080/); a request to the Picasa host that the
// data source names itself is sent there too. Credentials are kept and sent, not checked.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Linq;

namespace Google.GData.Client
{
    public class RequestSettings
    {
        public RequestSettings(string applicationName)
        {
            Application = applicationName;
        }

        public string Application { get; private set; }

        /// <summary>
        /// Milliseconds.
        /// </summary>
        public int Timeout { get; set; }

        public bool AutoPaging { get; set; }

        public bool UseSSL { get; set; }
    }

    public class GDataCredentials
    {
        public GDataCredentials(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; private set; }

        public string Password { get; private set; }
    }

    /// <summary>
    /// Kept for the callers that set it; the stand-in server speaks the scheme of
    /// BACKEND_STANDIN_URL.
    /// </summary>
    public class GDataRequestFactory
    {
        public bool UseSSL { get; set; }
    }

    public class GDataRequestException : Exception
    {
        public GDataRequestException(string message)
            : base(message)
        {
        }
    }

    public class InvalidCredentialsException : GDataRequestException
    {
        public InvalidCredentialsException(string message)
            : base(message)
        {
        }
    }

    public class CaptchaRequiredException : GDataRequestException
    {
        public CaptchaRequiredException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A GData service: sends the requests with the credentials set on it.
    /// </summary>
    public class Service
    {
        private static readonly HttpClient http = new HttpClient();

        public Service(string applicationName)
        {
            RequestFactory = new GDataRequestFactory();
        }

        public GDataCredentials Credentials { get; set; }

        public GDataRequestFactory RequestFactory { get; private set; }

        public void setUserCredentials(string username, string password)
        {
            Credentials = new GDataCredentials(username, password);
        }

        internal static string StandInUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("BACKEND_STANDIN_URL");
                return (String.IsNullOrEmpty(url) ? "http://127.0.0.1:5080/" : url).TrimEnd('/') + "/";
            }
        }

        /// <summary>
        /// Sends a request and returns the answer's XML, or null when the answer has no body.
        /// </summary>
        internal XElement Send(HttpMethod method, string url, HttpContent content)
        {
            foreach (string host in new[] { "http://picasaweb.google.com/", "https://picasaweb.google.com/" })
            {
                if (url.StartsWith(host, StringComparison.OrdinalIgnoreCase))
                    url = StandInUrl + url.Substring(host.Length);
            }

            HttpRequestMessage request = new HttpRequestMessage(method, url) { Content = content };
            if (Credentials != null)
            {
                string pair = Credentials.Username + ":" + Credentials.Password;
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(pair)));
            }

            HttpResponseMessage response;
            try
            {
                response = http.SendAsync(request).Result;
            }
            catch (AggregateException ex)
            {
                throw new GDataRequestException("Request to " + url + " failed: " + ex.InnerException.Message);
            }

            string body = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new GDataRequestException("Execution of request failed: " + url + " (" + (int)response.StatusCode + ")");

            return body.Length == 0 ? null : XElement.Parse(body);
        }

        /// <summary>
        /// Posts the entry to a feed and returns the entry the server stored.
        /// </summary>
        public TEntry Insert<TEntry>(Uri feedUri, TEntry entry) where TEntry : AtomEntry, new()
        {
            XElement answer = Send(HttpMethod.Post, feedUri.ToString(), Xml(entry.ToXml()));
            TEntry inserted = new TEntry();
            inserted.Load(answer, this);
            return inserted;
        }

        internal static HttpContent Xml(XElement element)
        {
            return new StringContent(element.ToString(), Encoding.UTF8, "application/atom+xml");
        }
    }

    /// <summary>
    /// A query of a feed: the base URI with the query text, the number of items and any extra
    /// parameters ("a=1&amp;b=2") appended.
    /// </summary>
    public class FeedQuery
    {
        private readonly string baseUri;

        public FeedQuery(string baseUri)
        {
            this.baseUri = baseUri;
        }

        public string Query { get; set; }

        public int NumberToRetrieve { get; set; }

        public string ExtraParameters { get; set; }

        public Uri Uri
        {
            get
            {
                List<string> parameters = new List<string>();
                if (!String.IsNullOrEmpty(Query))
                    parameters.Add("q=" + Uri.EscapeDataString(Query));
                if (NumberToRetrieve > 0)
                    parameters.Add("max-results=" + NumberToRetrieve);
                if (!String.IsNullOrEmpty(ExtraParameters))
                    parameters.Add(ExtraParameters.Trim('&'));
                return new Uri(parameters.Count == 0 ? baseUri : baseUri + "?" + String.Join("&", parameters));
            }
        }
    }

    public class AtomTextConstruct
    {
        public string Text { get; set; }
    }

    public class AtomUri
    {
        public AtomUri(string content)
        {
            Content = content;
        }

        public string Content { get; private set; }

        public override string ToString()
        {
            return Content;
        }
    }

    public class AtomPerson
    {
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// An Atom entry as the server sent it; Update and Delete go to its edit link.
    /// </summary>
    public class AtomEntry
    {
        internal static readonly XNamespace AtomNs = "http://www.w3.org/2005/Atom";

        public AtomEntry()
        {
            Title = new AtomTextConstruct();
            Summary = new AtomTextConstruct();
            Authors = new List<AtomPerson>();
        }

        public AtomTextConstruct Title { get; private set; }

        public AtomTextConstruct Summary { get; private set; }

        public List<AtomPerson> Authors { get; private set; }

        public DateTime Updated { get; set; }

        public AtomUri AlternateUri { get; set; }

        public AtomUri SelfUri { get; set; }

        public AtomUri EditUri { get; set; }

        protected internal Service Service { get; set; }

        protected internal virtual void Load(XElement entry, Service service)
        {
            Service = service;
            Title.Text = (string)entry.Element(AtomNs + "title");
            Summary.Text = (string)entry.Element(AtomNs + "summary");
            Updated = ((DateTime?)entry.Element(AtomNs + "updated") ?? DateTime.MinValue).ToUniversalTime();
            foreach (XElement author in entry.Elements(AtomNs + "author"))
                Authors.Add(new AtomPerson { Name = (string)author.Element(AtomNs + "name") });
            foreach (XElement link in entry.Elements(AtomNs + "link"))
            {
                AtomUri uri = new AtomUri((string)link.Attribute("href"));
                switch ((string)link.Attribute("rel"))
                {
                    case "alternate": AlternateUri = uri; break;
                    case "self": SelfUri = uri; break;
                    case "edit": EditUri = uri; break;
                }
            }
        }

        protected internal virtual XElement ToXml()
        {
            return new XElement(AtomNs + "entry", new XElement(AtomNs + "title", Title.Text), new XElement(AtomNs + "summary", Summary.Text));
        }

        /// <summary>
        /// Sends the entry's changes and returns the entry the server stored.
        /// </summary>
        public AtomEntry Update()
        {
            XElement answer = Service.Send(HttpMethod.Put, EditUri.Content, Service.Xml(ToXml()));
            AtomEntry updated = (AtomEntry)Activator.CreateInstance(GetType());
            updated.Load(answer, Service);
            return updated;
        }

        public void Delete()
        {
            Service.Send(HttpMethod.Delete, EditUri.Content, null);
        }
    }
}
