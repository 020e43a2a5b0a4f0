/*
 * Serves streaming file tasks to the player over HTTP on localhost, on a port picked at random
 * among ports not used by active TCP connections. The listener runs only while at least one task
 * is registered: adding the first task starts it, and removing the last stops it, both under a
 * lock on this instance. A background loop accepts requests and handles each on its own
 * thread-pool item. It maps the URL path to a task's RelativePath, passes the first requested byte
 * range to the task, and copies the stream the task supplies into the response in chunks.
 */
using DorviVio.Windows.FileActivity.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Threading;

namespace DorviVio.Windows.Player.Modules.MediaPlayer.Services
{
	public class MediaServer
	{
		private HttpListener _listener;
		/// <summary>
		/// Incremented once per request so that every log line for one request carries the same
		/// number.
		/// </summary>
		private int _connectionIndex;
		private List<IStreamingFileTask> _tasks = new List<IStreamingFileTask>();

		public string EndpointUri { get; }

		public event Action<string> OnError;

		public MediaServer()
		{
			// HttpListener depends on OS support, so construction fails early where it is missing.
			if (!HttpListener.IsSupported)
			{
				throw new NotSupportedException("Needs Windows XP SP2, Server 2003 or later.");
			}
			var localPort = FindAvailableLocalPort();
			this.EndpointUri = $"http://localhost:{localPort}/";
		}

		public void AddStreamingTask(IStreamingFileTask task)
		{
			lock (this)
			{
				if (task != null)
				{
					// The listener is started before the first task is stored. A task added twice
					// stays in the list twice and must be removed twice before the server stops.
					if (_tasks.Count == 0)
					{
						Start();
					}
					_tasks.Add(task);
				}
			}
		}

		public void RemoveStreamingTask(IStreamingFileTask task)
		{
			lock (this)
			{
				if (task != null)
				{
					_tasks.Remove(task);
					if (_tasks.Count == 0)
					{
						Stop();
					}
				}
			}
		}

		void Run()
		{
			// The local copy lets each streaming callback check the listener that accepted its
			// request, even after Stop has set the field to null.
			var listener = _listener;
			ThreadPool.QueueUserWorkItem((o) =>
			{
				try
				{
					// GetContext blocks until a request arrives. Once the listener is stopped it
					// throws, and the outer catch ends this loop.
					while (_listener.IsListening)
					{
						var context = _listener.GetContext();
						ThreadPool.QueueUserWorkItem((c) =>
						{
							Interlocked.Increment(ref _connectionIndex);
							int conIndex = _connectionIndex;
							var ctx = c as HttpListenerContext;
							var request = ctx.Request;

							DumpConnectionInfo(conIndex, request);

							// A URL path such as /media/a.mp4 becomes media\a.mp4 and must equal a
							// task's RelativePath exactly, case included.
							string relPath = request.Url.LocalPath.TrimStart('/').Replace('/', '\\');

							var task = _tasks.Find((t) => t.RelativePath.Equals(relPath));
							if (task == null)
							{
								ctx.Response.StatusCode = 404;
								ctx.Response.Close();
								return;
							}

							var rangeHeader = ctx.Request.Headers["Range"];
							RangeItemHeaderValue ranges = null;
							// Only the first range is passed on; for example, bytes=0- gives From
							// 0 with To null. A header that fails to parse is treated as no range
							// at all.
							if (!string.IsNullOrEmpty(rangeHeader) && RangeHeaderValue.TryParse(rangeHeader, out RangeHeaderValue rangeValue))
							{
								ranges = rangeValue.Ranges.FirstOrDefault();
							}

							// The callback receives the source stream, the byte count to send, and
							// a Content-Range value. An empty value leaves the default 200 status
							// instead of 206.
							task.StartStreaming(conIndex, ranges, (inStream, length, contentRangeHeader) =>
							{
								HttpListenerResponse resp = ctx.Response;
								resp.Headers.Add(HttpResponseHeader.AcceptRanges, "bytes");
								if (!string.IsNullOrEmpty(contentRangeHeader))
								{
									resp.StatusCode = (int)HttpStatusCode.PartialContent;
									resp.Headers.Add(HttpResponseHeader.ContentRange, contentRangeHeader);
								}

								Stream outStream = resp.OutputStream;
								long processed = 0;
								try
								{
									resp.ContentLength64 = length;
									resp.ContentType = "application/octet-stream";
									byte[] buffer = new byte[1024 * 100];
									// Copies in 100 KB chunks and trims the last one to the
									// length. For 250000 bytes, two full reads of 102400 bytes
									// leave 45200 to write from the third.
									while (processed < length)
									{
										int read = inStream.Read(buffer, 0, buffer.Length);
										if (read == 0)
										{
											break;
										}
										if (read + processed > length)
										{
											read = (int)(length - processed);
										}
										outStream.Write(buffer, 0, read);
										processed += read;
										// A stopped server ends the copy early instead of
										// finishing the body.
										if (!listener.IsListening)
										{
											break;
										}
									}
								}
								catch (Exception e)
								{
									GalsaRio.Log.Logger.Debug("{0}: --- Error: {1}", conIndex, e.ToString());
								}
								finally
								{
									GalsaRio.Log.Logger.Debug("{0}: --- Processed bytes - {1}, Length - {2}", conIndex, processed, length);
									// A normal close completes the response; after shutdown the
									// connection is aborted instead.
									if (listener.IsListening)
									{
										outStream.Close();
									}
									else
									{
										resp.Abort();
									}
								}
							});
						}, context);
					}
				}
				catch { } // suppress any exceptions
			});
		}

		static void DumpConnectionInfo(int conIndex, HttpListenerRequest request)
		{
			GalsaRio.Log.Logger.Debug("{0}: --- MediaServer connection: {1}", conIndex, request.HttpMethod);
			// AcceptTypes can be null when the request has no Accept header, so an empty array is
			// joined instead.
			GalsaRio.Log.Logger.Debug("{0}: ---- AcceptTypes: {1}", conIndex, string.Join("; ", request.AcceptTypes ?? new string[0]));
			GalsaRio.Log.Logger.Debug("{0}: ---- Headers:", conIndex);
			foreach (var header in request.Headers.AllKeys)
			{
				GalsaRio.Log.Logger.Debug("{0}: ----- {1}: {2}", conIndex, header, request.Headers[header]);
			}
			GalsaRio.Log.Logger.Debug("{0}: ---- Cookies:", conIndex);
			foreach (var cookie in request.Cookies)
			{
				GalsaRio.Log.Logger.Debug("{0}: ----- {1}", conIndex, cookie);
			}

		}
		void Start()
		{
			try
			{
				// A fresh listener is created on each start because Stop closes the old one and
				// clears the field.
				_listener = new HttpListener();
				_listener.Prefixes.Add(EndpointUri);
				_listener.Start();
				Run();
			}
			catch
			{
				// On a start failure, Stop clears the listener, and AddStreamingTask still stores
				// the task.
				Stop();
			}
		}

		void Stop()
		{
			try
			{
				_listener.Stop();
				_listener.Close();
			}
			catch { } // suppress any exceptions
			finally
			{
				_listener = null;
			}
		}

		int FindAvailableLocalPort()
		{
			int portNo = 0;
			// Evaluate current system tcp connections.  This is the same information provided
			// by the netstat command line application, just in .Net strongly-typed object
			// form.  We will look through the list, and if the port we would like to use
			// is occupied, we will pick another one.
			bool loop = true;
			// The seed is the millisecond part of the current time, so only 1000 distinct seeds
			// are possible.
			Random rand = new Random(DateTime.Now.Millisecond);

			while (loop)
			{
				// Next's upper bound is exclusive, so ports fall in 10000 to 59999, and a new one
				// is drawn until no active TCP connection uses it locally.
				portNo = rand.Next(10000, 60000);
				loop = IPGlobalProperties
					.GetIPGlobalProperties()
					.GetActiveTcpConnections()
					.ToList().Exists(tcpi => tcpi.LocalEndPoint.Port == portNo);
			}
			return portNo;
		}
	}
}
