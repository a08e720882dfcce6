// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient (file paths and file:// URLs read the file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	// The request starts at construction; isDone waits for its answer so that frames stay deterministic.
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		readonly Task<(byte[] bytes, string error)> m_Task;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { m_Task = Fetch(url, postData, headers, m_Cancel.Token); }

		static async Task<(byte[], string)> Fetch(string url, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
		{
			try
			{
				if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
					return (File.ReadAllBytes(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url), null);
				using (var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
				{
					if (postData != null) request.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (var h in headers)
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using (var response = await s_Http.SendAsync(request, token).ConfigureAwait(false))
					{
						var body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
						return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
					}
				}
			}
			catch (Exception e) { return (new byte[0], e.Message); }
		}

		(byte[] bytes, string error) Result { get { return m_Task.GetAwaiter().GetResult(); } }

		public bool isDone { get { return Result.bytes != null; } }
		public string error { get { return Result.error; } }
		public byte[] bytes { get { return Result.bytes; } }
		public string text { get { using (var r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true)) return r.ReadToEnd(); } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public Texture2D texture { get { var t = new Texture2D(2, 2, TextureFormat.RGBA32, false, false); t.LoadImage(bytes); return t; } }
		/// <summary>
		/// Returns the same readable texture as the texture property, unlike Unity, where
		/// textureNonReadable gives a texture that is marked non-readable.
		/// </summary>
		public Texture2D textureNonReadable { get { return texture; } }

		public void Dispose() { m_Cancel.Cancel(); }
	}

	public class WWWForm
	{
		readonly List<string> m_Fields = new List<string>();

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e) { m_Fields.Add(HttpUtility.UrlEncode(fieldName, e) + "=" + HttpUtility.UrlEncode(value ?? "", e)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }

		public byte[] data { get { return Encoding.ASCII.GetBytes(string.Join("&", m_Fields)); } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}
}
