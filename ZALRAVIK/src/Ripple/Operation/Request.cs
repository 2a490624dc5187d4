/*
 * Runs one HTTP transfer and streams the answer body into a new temporary file. Run wraps Transfer
 * in a cancellation source that is linked to the caller's token and cut off after Timeout. It
 * turns cancellation, timeout and exceptions into the inherited error text, and deletes the body
 * file when an error was recorded. Transfer attaches FormContent only for non-GET methods, records
 * the status, and copies the body to disk chunk by chunk while reporting progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Ripple.Operation
{
	/// <summary>
	/// An HTTP request run by the Queue. Without fields it is a GET; with fields they are posted as
	/// a form, as multipart/form-data when asked to or when a field is a Data (a file part).
	/// On success the response body is saved to responseFile, which belongs to the caller.
	/// </summary>
	public class Request : Entry
	{
		/// <summary>A file part of a multipart form.</summary>
		public class Data
		{
			public byte[] bytes;
			public string fileName;
			public string mimeType;

			public Data(byte[] bytes, string fileName, string mimeType)
			{
				this.bytes = bytes;
				this.fileName = fileName;
				this.mimeType = mimeType;
			}
		}

		/// <summary>
		/// One client is shared by every request. Its own timeout is switched off so that only the
		/// per-request Timeout, applied through the token, ends a transfer.
		/// </summary>
		static readonly HttpClient client = new HttpClient() { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		public string url;
		public string method;
		public Hashtable fields;
		public bool multipart;
		/// <summary>The whole transfer must end within this time.</summary>
		public TimeSpan Timeout = TimeSpan.FromSeconds(100);
		/// <summary>HTTP status of the answer, 0 when there was none.</summary>
		public int status;
		/// <summary>The saved response body (set on success).</summary>
		public string responseFile;

		public Request(string url) : this(url, null)
		{
		}

		public Request(string url, Hashtable fields) : this(url, fields, false, fields == null ? "GET" : "POST")
		{
		}

		/// <param name="multipart">post the fields as multipart/form-data rather than url-encoded</param>
		public Request(string url, Hashtable fields, bool multipart, string method)
		{
			this.url = url;
			this.fields = fields;
			this.multipart = multipart;
			// An empty method falls back to GET or POST depending on whether there are fields. Any
			// other method is upper-cased, so "post" becomes "POST", which Transfer's comparison
			// with "GET" relies on.
			this.method = string.IsNullOrEmpty(method) ? (fields == null ? "GET" : "POST") : method.ToUpperInvariant();
		}

		protected override async Task Run(CancellationToken token)
		{
			responseFile = null;
			status = 0;
			TimeSpan limit = Timeout;
			using (CancellationTokenSource timer = CancellationTokenSource.CreateLinkedTokenSource(token))
			{
				timer.CancelAfter(limit);
				string file = null;
				try
				{
					file = await Transfer(timer.Token);
					responseFile = file;
				}
				catch (OperationCanceledException)
				{
					// Only a cancelled caller token means Cancelled; otherwise the timer fired, so
					// with the default Timeout the text is "Request timed out after 100 s".
					error = token.IsCancellationRequested ? "Cancelled" : "Request timed out after " + limit.TotalSeconds + " s";
				}
				catch (Exception e)
				{
					// For an HttpRequestException with an inner exception, the inner message is
					// appended in parentheses.
					error = e is HttpRequestException && e.InnerException != null ? e.Message + " (" + e.InnerException.Message + ")" : e.Message;
				}
				if (error != null && file != null)
				{
					File.Delete(file);
				}
			}
		}

		async Task<string> Transfer(CancellationToken token)
		{
			using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url))
			{
				// With GET, the fields are never sent, even when present.
				if (fields != null && method != "GET")
				{
					message.Content = FormContent();
				}
				// ResponseHeadersRead returns as soon as the headers arrive. The body is then read
				// below under the same token, so a timeout can still stop it midway.
				using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
				{
					status = (int)response.StatusCode;
					// A non-success status sets error directly and returns no file, so nothing is
					// written to disk.
					if (!response.IsSuccessStatusCode)
					{
						error = "HTTP " + status + " " + response.ReasonPhrase;
						return null;
					}
					string dir = Path.Combine(Path.GetTempPath(), "Ripple");
					Directory.CreateDirectory(dir);
					string file = Path.Combine(dir, Guid.NewGuid().ToString("N"));
					// Without a Content-Length, total is -1 and no progress is reported. With
					// 200000 bytes declared, a full first read of 81920 bytes reports 0.4096.
					long total = response.Content.Headers.ContentLength ?? -1;
					long read = 0;
					byte[] buffer = new byte[81920];
					try
					{
						using (Stream body = await response.Content.ReadAsStreamAsync(token))
						using (FileStream output = File.Create(file))
						{
							int n;
							while ((n = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
							{
								output.Write(buffer, 0, n);
								read += n;
								if (total > 0)
								{
									SetProgress(Math.Min(1f, (float)read / total));
								}
							}
						}
					}
					catch
					{
						// A partly written file is removed before the exception goes on to Run.
						File.Delete(file);
						throw;
					}
					return file;
				}
			}
		}

		HttpContent FormContent()
		{
			bool hasData = false;
			foreach (DictionaryEntry field in fields)
			{
				// A single Data value anywhere forces multipart for the whole form.
				hasData |= field.Value is Data;
			}
			if (!multipart && !hasData)
			{
				List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
				foreach (DictionaryEntry field in fields)
				{
					pairs.Add(new KeyValuePair<string, string>(field.Key.ToString(), Text(field.Value)));
				}
				return new FormUrlEncodedContent(pairs);
			}
			MultipartFormDataContent form = new MultipartFormDataContent();
			foreach (DictionaryEntry field in fields)
			{
				Data data = field.Value as Data;
				HttpContent part;
				ContentDispositionHeaderValue disposition = new ContentDispositionHeaderValue("form-data");
				disposition.Name = "\"" + field.Key + "\"";
				if (data != null)
				{
					// Null bytes become an empty part, an empty MIME type becomes
					// application/octet-stream, and a null file name becomes "file".
					part = new ByteArrayContent(data.bytes ?? new byte[0]);
					part.Headers.ContentType = new MediaTypeHeaderValue(string.IsNullOrEmpty(data.mimeType) ? "application/octet-stream" : data.mimeType);
					disposition.FileName = "\"" + (data.fileName ?? "file") + "\"";
				}
				else
				{
					part = new StringContent(Text(field.Value));
				}
				part.Headers.ContentDisposition = disposition;
				form.Add(part);
			}
			return form;
		}

		static string Text(object value)
		{
			// Invariant culture keeps a number such as 1.5 from being sent as 1,5; null becomes an
			// empty string.
			return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>A cancelled request leaves no response file behind.</summary>
		protected override void Discard()
		{
			if (responseFile != null && File.Exists(responseFile))
			{
				File.Delete(responseFile);
			}
			responseFile = null;
		}
	}
}
