// Stand-in for the Facebook C# SDK (not the real SDK): the members FacebookDS calls, talking HTTP to
// the stand-in server that the environment variable BACKEND_STANDIN_URL names
// (default http://127.0.0.1:5080/), where the Graph API answers under /graph/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook
{
    public class FacebookClient
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly string accessToken;

        public FacebookClient(string accessToken)
        {
            this.accessToken = accessToken;
        }

        internal static string StandInUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("BACKEND_STANDIN_URL");
                return (String.IsNullOrEmpty(url) ? "http://127.0.0.1:5080/" : url).TrimEnd('/') + "/";
            }
        }

        private string GraphUrl(string path)
        {
            return StandInUrl + "graph/" + path.TrimStart('/') + "?access_token=" + Uri.EscapeDataString(accessToken ?? String.Empty);
        }

        /// <summary>
        /// The JSON answer: a JsonObject, a JsonArray or a plain value.
        /// </summary>
        public object Get(string path)
        {
            return Answer(http.GetAsync(GraphUrl(path)).Result);
        }

        /// <summary>
        /// Sends the parameters as a multipart form; a FacebookMediaObject goes as a file part.
        /// </summary>
        public object Post(string path, IDictionary<string, object> parameters)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                FacebookMediaObject media = parameter.Value as FacebookMediaObject;
                if (media != null)
                {
                    ByteArrayContent file = new ByteArrayContent(media.GetValue());
                    file.Headers.ContentType = new MediaTypeHeaderValue(media.ContentType ?? "application/octet-stream");
                    content.Add(file, parameter.Key, media.FileName);
                }
                else
                {
                    content.Add(new StringContent(Convert.ToString(parameter.Value)), parameter.Key);
                }
            }
            return Answer(http.PostAsync(GraphUrl(path), content).Result);
        }

        private static object Answer(HttpResponseMessage response)
        {
            // On a failed status this stub throws HttpRequestException without reading the body,
            // whereas the real SDK raises its own Facebook exception types that carry the Graph
            // error.
            response.EnsureSuccessStatusCode();
            JsonTextReader reader = new JsonTextReader(new StringReader(response.Content.ReadAsStringAsync().Result));
            reader.DateParseHandling = DateParseHandling.None;
            return ToJson(JToken.ReadFrom(reader));
        }

        private static object ToJson(JToken token)
        {
            JObject obj = token as JObject;
            if (obj != null)
            {
                JsonObject result = new JsonObject();
                foreach (JProperty property in obj.Properties())
                    result[property.Name] = ToJson(property.Value);
                return result;
            }

            JArray array = token as JArray;
            if (array != null)
            {
                JsonArray result = new JsonArray();
                foreach (JToken item in array)
                    result.Add(ToJson(item));
                return result;
            }

            return ((JValue)token).Value;
        }
    }

    public class JsonObject : Dictionary<string, object>
    {
    }

    public class JsonArray : List<object>
    {
    }

    public class FacebookMediaObject
    {
        private byte[] value;

        public string FileName { get; set; }

        public string ContentType { get; set; }

        public void SetValue(byte[] value)
        {
            this.value = value;
        }

        public byte[] GetValue()
        {
            return value;
        }
    }

    public class FacebookOAuthResult
    {
        public bool IsSuccess { get; internal set; }

        public string AccessToken { get; internal set; }

        public string ErrorDescription { get; internal set; }
    }
}
