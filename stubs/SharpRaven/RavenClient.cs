/*
 * Stand-in for the SharpRaven client library (the Sentry error-report client), which no package
 * registry reachable here serves. It holds only what Vellara's ErrorReportManager calls.
 *
 * Capture builds the request, hands it to BeforeSend and posts the event as JSON to the server
 * named by the environment variable VELLARA_REPORT_SERVER (for runs and tests, a listener on this
 * machine); it never sends to the host of the DSN. It returns the id that the server answers
 * ({"id":"..."}); when the send fails it calls ErrorOnCapture and returns no id.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using SharpRaven.Data;

namespace SharpRaven
{
	public class RavenClient
	{
		public const string ServerVariable = "VELLARA_REPORT_SERVER";

		public RavenClient(string dsn)
		{
			Dsn = dsn;
		}

		public string Dsn { get; }

		public Func<Requester, Requester> BeforeSend { get; set; }

		public string Release { get; set; }

		public Action<Exception> ErrorOnCapture { get; set; }

		public string Capture(SentryEvent @event)
		{
			try
			{
				var server = Environment.GetEnvironmentVariable(ServerVariable);
				if (string.IsNullOrEmpty(server))
					throw new InvalidOperationException("Aucun serveur de rapports n'est défini (" + ServerVariable + ").");

				var requester = new Requester((HttpWebRequest)WebRequest.Create(server));
				requester.WebRequest.Method = "POST";
				requester.WebRequest.ContentType = "application/json";
				if (BeforeSend != null) requester = BeforeSend(requester);

				var body = Encoding.UTF8.GetBytes(ToJson(@event));
				using (var stream = requester.WebRequest.GetRequestStream())
					stream.Write(body, 0, body.Length);
				using (var response = requester.WebRequest.GetResponse())
				using (var reader = new StreamReader(response.GetResponseStream()))
				{
					var match = Regex.Match(reader.ReadToEnd(), "\"id\"\\s*:\\s*\"([^\"]*)\"");
					if (!match.Success) throw new InvalidDataException("La réponse du serveur ne contient pas d'identifiant.");
					return match.Groups[1].Value;
				}
			}
			catch (Exception ex)
			{
				ErrorOnCapture?.Invoke(ex);
				return null;
			}
		}

		private string ToJson(SentryEvent @event)
		{
			var exception = @event.Exception;
			return "{\"event_id\":\"" + @event.EventId + "\",\"release\":\"" + Escape(Release) +
			       "\",\"exception\":{\"type\":\"" + Escape(exception?.GetType().FullName) +
			       "\",\"value\":\"" + Escape(exception?.Message) +
			       "\",\"stacktrace\":\"" + Escape(exception?.StackTrace) + "\"}}";
		}

		private static string Escape(string text)
		{
			if (text == null) return "";
			var builder = new StringBuilder();
			foreach (var c in text)
			{
				if (c == '"' || c == '\\') builder.Append('\\').Append(c);
				else if (c < ' ') builder.Append("\\u").Append(((int)c).ToString("x4"));
				else builder.Append(c);
			}
			return builder.ToString();
		}
	}
}
