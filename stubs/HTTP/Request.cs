// Replaces the HTTP client library the game calls (HTTP.Request/Response): JSON POSTs through HttpClient, answered on the main thread.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace HTTP
{
	public class Response
	{
		public string Text { get; private set; }
		public Response(string text) { Text = text; }
	}

	public class Request
	{
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		public int maximumRetryCount;
		public Response response;
		readonly string method, uri, body;

		public Request(string method, string uri, Hashtable data)
		{
			this.method = method;
			this.uri = uri;
			body = JsonConvert.SerializeObject(data);
		}

		// Tries up to 1 + maximumRetryCount times (timeout in ms per try); a failure leaves response null.
		public void Send(Action<Request> callback, int timeout = 30000)
		{
			Task.Run(async () =>
			{
				for (int i = 0; i <= maximumRetryCount; i++)
				{
					try
					{
						using var cts = new CancellationTokenSource(timeout);
						using var msg = new HttpRequestMessage(new HttpMethod(method), uri) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
						using var res = await client.SendAsync(msg, cts.Token);
						if (res.IsSuccessStatusCode)
							response = new Response(await res.Content.ReadAsStringAsync(cts.Token));
						break;
					}
					catch (Exception) { }
				}
				UnityEngine.Host.Dispatch(() => callback(this));
			});
		}
	}
}
