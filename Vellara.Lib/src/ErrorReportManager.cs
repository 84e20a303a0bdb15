/*
 * Sends unexpected exceptions to a Sentry server through SharpRaven and tells the user the
 * outcome. The constructor tags every report with the calling assembly's version. Each capture
 * first clears the static LastError, so that the ErrorOnCapture callback can record why a send
 * failed. HandleUnexpectedException then picks its message according to whether an event id came
 * back.
 */
using System;
using System.Net;
using System.Reflection;
using SharpRaven;
using SharpRaven.Data;

namespace Vellara
{
	public class ErrorReportManager
	{
		private readonly RavenClient ravenClient;
		/// <summary>
		/// Static, so it is shared by all instances and holds only the message of the most recent
		/// capture failure.
		/// </summary>
		private static string LastError { get; set; }

		public ErrorReportManager(Assembly assembly)
		{
			if (assembly == null) throw new ArgumentNullException(nameof(assembly));

			ravenClient = new RavenClient("https://PUBLIC_KEY@sentry.io/PROJECT_ID")
			{
				BeforeSend = BeforeSend,
				Release = assembly.GetName().Version?.ToString(),
				ErrorOnCapture = ex => LastError = ex?.Message
			};
		}

		/// <summary>
		/// Runs before each request so that it is sent with the current Windows user's credentials,
		/// including through a proxy that asks for them.
		/// </summary>
		private static Requester BeforeSend(Requester requester)
		{
			if (requester != null && requester.WebRequest != null)
			{
				requester.WebRequest.UseDefaultCredentials = true;
				requester.WebRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
			}
			return requester;
		}

		/// <summary>
		/// Send the exception to the server and return the eventId
		/// </summary>
		public string CaptureException(Exception ex)
		{
			if (ex == null) throw new ArgumentNullException(nameof(ex));

			// Cleared so that the message of an earlier failure is not reported for this capture.
			LastError = "";
			return ravenClient.Capture(new SentryEvent(ex));
		}

		public void HandleUnexpectedException(IMessenger messenger, Exception ex)
		{
			if (messenger == null) throw new ArgumentNullException(nameof(messenger));
			if (ex == null) throw new ArgumentNullException(nameof(ex));

			LastError = "";
			var eventId = ravenClient.Capture(new SentryEvent(ex));
			// An empty event id means the capture failed; the message then quotes LastError as set
			// by the ErrorOnCapture callback.
			if (string.IsNullOrEmpty(eventId)) 
				messenger.Error("Une erreur inattendue s'est produite :\n\n" + ex.Message + "\n\nLe rapport n'a pas pu être envoyé (erreur : " + LastError + ").");
			else
				messenger.Error("Une erreur inattendue s'est produite :\n\n" + ex.Message + "\n\nUn rapport a été envoyé (identifiant de l'événement : " + eventId + ").");
		}
	}
}
