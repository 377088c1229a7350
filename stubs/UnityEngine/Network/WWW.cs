// Unity engine stand-in: WWW, a real HTTP request (GET, or POST with bytes) that starts at once in the background; `yield return www` waits until it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IAwaitable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly string requestUrl;
        private byte[] body = new byte[0];
        private string failure;
        private volatile bool done;
        private static readonly List<Task> pending = new List<Task>();

        /// Holds the frame loop until the requests in flight have their answers (at most the given
        /// milliseconds), so an answer arrives in the same frame run after run.
        internal static void WaitForPending(int milliseconds) {
            Task[] tasks;
            lock (pending) {
                pending.RemoveAll(t => t.IsCompleted);
                tasks = pending.ToArray();
            }
            if (tasks.Length > 0) Task.WaitAll(tasks, milliseconds);
        }

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData) {
            requestUrl = url;
            Task fetch = Task.Run(() => Fetch(postData));
            lock (pending) pending.Add(fetch);
        }

        public string url { get { return requestUrl; } }

        /// Null on success; "404 Not Found" and the like for HTTP errors, or why the connection failed.
        public string error { get { return done ? failure : null; } }

        public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }

        bool IAwaitable.IsDoneForCoroutine { get { return done; } }

        private async Task Fetch(byte[] postData) {
            try {
                using (var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, requestUrl)) {
                    if (postData != null) {
                        request.Content = new ByteArrayContent(postData);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    using (HttpResponseMessage response = await client.SendAsync(request)) {
                        body = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) failure = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                    }
                }
            } catch (HttpRequestException e) {
                SocketException socket = e.InnerException as SocketException;
                failure = socket != null && socket.SocketErrorCode == SocketError.HostNotFound
                    ? "Couldn't resolve host" : "Couldn't connect to host";
            } catch (TaskCanceledException) {
                failure = "Operation timed out";
            } catch (Exception e) {
                failure = e.Message;
            }
            done = true;
        }
    }
}
