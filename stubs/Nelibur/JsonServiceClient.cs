/*
 * Stand-in for Nelibur's JSON service client, which no registry serves. Each request goes, as
 * Newtonsoft.Json, to {baseUrl}/{request type's short name}: GET and DELETE carry it in the query
 * parameter "data", POST in the body. The answer is read as JSON. A non-success status throws
 * WebException.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Nelibur.ServiceModel.Clients
{
    public sealed class JsonServiceClient
    {
        private readonly string baseUrl;

        public JsonServiceClient(string baseUrl)
        {
            this.baseUrl = baseUrl.TrimEnd('/');
        }

        public T Get<T>(object request) => JsonConvert.DeserializeObject<T>(Send("GET", request));

        public T Post<T>(object request) => JsonConvert.DeserializeObject<T>(Send("POST", request));

        public void Delete(object request) => Send("DELETE", request);

        private string Send(string method, object request)
        {
            var json = JsonConvert.SerializeObject(request);
            var url = baseUrl + "/" + request.GetType().Name;
            if (method != "POST")
                url += "?data=" + Uri.EscapeDataString(json);

            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.Method = method;
            webRequest.Accept = "application/json";
            if (method == "POST")
            {
                var body = Encoding.UTF8.GetBytes(json);
                webRequest.ContentType = "application/json; charset=utf-8";
                using (var stream = webRequest.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }

            using (var response = webRequest.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
