// Stand-in for Proyecto26's RestClient package: real HTTP through HttpClient; the promise settles
// on the frame loop; a non-2xx answer rejects with a RequestException holding the body.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using RSG;
using UnityEngine;

namespace Proyecto26
{
    public class RequestHelper
    {
        public string Uri { get; set; }
        public string Method { get; set; }
        public string BodyString { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        /// <summary>
        /// Nothing in this stub reads EnableDebug, so nothing is logged; the package logs failed
        /// requests when it is set.
        /// </summary>
        public bool EnableDebug { get; set; }
    }

    public class ResponseHelper
    {
        public long StatusCode { get; internal set; }
        public byte[] Data { get; internal set; }
        public string Text { get; internal set; }
        public Dictionary<string, string> Headers { get; internal set; }
    }

    public class RequestException : Exception
    {
        public RequestException(string message, long statusCode, string response)
            : base(message)
        {
            StatusCode = statusCode;
            Response = response;
        }

        public long StatusCode { get; }
        /// <summary>
        /// The body text of the failed answer.
        /// </summary>
        public string Response { get; }
    }

    public static class RestClient
    {
        static readonly HttpClient client = new HttpClient();

        public static IPromise<ResponseHelper> Post(RequestHelper options)
        {
            options.Method = "POST";
            return Request(options);
        }

        public static IPromise<ResponseHelper> Request(RequestHelper options)
        {
            var promise = new Promise<ResponseHelper>();
            Send(options, promise);
            return promise;
        }

        static async void Send(RequestHelper options, Promise<ResponseHelper> promise)
        {
            Host.BeginWork();
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(options.Method ?? "GET"), options.Uri);
                if (options.BodyString != null)
                    request.Content = new StringContent(options.BodyString, Encoding.UTF8, "application/json");
                if (options.Headers != null)
                {
                    foreach (var header in options.Headers)
                    {
                        if (header.Value == null)
                            continue;
                        if (string.Equals(header.Key, "content-type", StringComparison.OrdinalIgnoreCase))
                        {
                            if (request.Content == null)
                                continue;
                            request.Content.Headers.Remove("Content-Type");
                            request.Content.Headers.TryAddWithoutValidation("Content-Type", header.Value);
                        }
                        else
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }

                HttpResponseMessage answer = await client.SendAsync(request);
                var response = new ResponseHelper
                {
                    StatusCode = (long)answer.StatusCode,
                    Data = await answer.Content.ReadAsByteArrayAsync(),
                    Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                };
                response.Text = Encoding.UTF8.GetString(response.Data);
                foreach (var header in answer.Headers)
                    response.Headers[header.Key] = string.Join(", ", header.Value);
                foreach (var header in answer.Content.Headers)
                    response.Headers[header.Key] = string.Join(", ", header.Value);

                if (answer.IsSuccessStatusCode)
                {
                    Host.Post(() => promise.Resolve(response));
                }
                else
                {
                    string message = "HTTP/1.1 " + response.StatusCode + " " + answer.ReasonPhrase;
                    var exception = new RequestException(message, response.StatusCode, response.Text);
                    Host.Post(() => promise.Reject(exception));
                }
            }
            catch (Exception failure)
            {
                var exception = new RequestException(failure.Message, 0, null);
                Host.Post(() => promise.Reject(exception));
            }
            finally
            {
                Host.EndWork();
            }
        }
    }
}
