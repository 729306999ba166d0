// Stand-in for the Unity engine: HTTP GET/POST through System.Net.Http (loopback hosts only), awaited by coroutines.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly Task m_Task;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			m_Task = Send(url, postData, headers);
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Task.IsCompleted; } }
		/// <summary>
		/// Only ever 0 or 1 here; Unity reports partial download progress.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		/// <summary>
		/// These getters block until the reply arrives; Unity's WWW does not wait for an unfinished
		/// web download.
		/// </summary>
		public string error { get { WaitDone(); return m_Error; } }
		public byte[] bytes { get { WaitDone(); return m_Bytes; } }
		public string text { get { WaitDone(); return Encoding.UTF8.GetString(m_Bytes); } }
		public Dictionary<string, string> responseHeaders { get { WaitDone(); return m_ResponseHeaders; } }

		// The frame loop waits for the reply, so a coroutine yielding a WWW goes on in the next frame.
		internal bool WaitDone()
		{
			try { m_Task.Wait(); } catch (AggregateException) { }
			return true;
		}

		async Task Send(string address, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var uri = new Uri(address);
				// Any host other than loopback fails here with this message and sends no request;
				// Unity's WWW contacts any host.
				if (!uri.IsLoopback) { m_Error = "Cannot resolve destination host"; return; }
				var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers)
					{
						if (h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || req.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
						if (req.Content == null) continue;
						req.Content.Headers.Remove(h.Key);
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using (var resp = await s_Client.SendAsync(req).ConfigureAwait(false))
				{
					m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					var rh = new Dictionary<string, string>();
					rh["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (var h in resp.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in resp.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_ResponseHeaders = rh;
					if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
		}

		public void Dispose() { }
	}
}
