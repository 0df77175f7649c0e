// Stand-in for the Unity engine's WWW: only the members the game calls.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>An HTTP request (GET, or POST when post data is given) run in the background.
	/// A coroutine that yields it resumes once the request has finished: as the stand-in's frames are
	/// not paced by a clock, the next frame waits for the answer.</summary>
	public class WWW : YieldInstruction
	{
		private static readonly HttpClient client = new HttpClient();

		private readonly string requestUrl;
		private readonly byte[] postData;
		private string responseText = "";
		private string errorText;
		private readonly Task sending;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, byte[] postData)
		{
			this.requestUrl = url;
			this.postData = postData;
			this.sending = Task.Run(new Action(Send));
		}

		public string url
		{
			get { return requestUrl; }
		}

		/// <summary>Null on success; otherwise why the request failed (for an HTTP error, its status).</summary>
		public string error
		{
			get { return errorText; }
		}

		/// <summary>The response body as text ("" until it has arrived).</summary>
		public string data
		{
			get { return responseText; }
		}

		internal override bool KeepWaiting
		{
			get
			{
				sending.Wait();
				return false;
			}
		}

		private void Send()
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, requestUrl);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				HttpResponseMessage response = client.SendAsync(request).Result;
				responseText = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode)
				{
					errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception ex)
			{
				errorText = ex.GetBaseException().Message;
			}
		}
	}
}
