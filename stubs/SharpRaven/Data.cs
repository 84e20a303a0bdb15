/*
 * Stand-in for SharpRaven.Data (see RavenClient.cs): the event and the request holder that
 * ErrorReportManager uses.
 */
using System;
using System.Net;

namespace SharpRaven.Data
{
	public class SentryEvent
	{
		public SentryEvent(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; }

		public string EventId { get; } = Guid.NewGuid().ToString("N");
	}

	public class Requester
	{
		public Requester(HttpWebRequest webRequest)
		{
			WebRequest = webRequest;
		}

		public HttpWebRequest WebRequest { get; }
	}
}
