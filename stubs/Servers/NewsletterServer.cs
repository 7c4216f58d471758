// Stand-in for the newsletter web service (the address at NewsletterSubscriber.cs:8): it takes the SOAP 1.2 OptInSingle
// request, reads the e-mail out of the EmailSubmissionRequest carried as text in <user>, keeps each sign-up as a line of
// <data folder>/newsletter-signups.txt and answers 200; a request it can't read gets a SOAP fault with status 500.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace Servers
{
	public class NewsletterServer : LoopbackServer
	{
		const string SoapNamespace = "http://www.w3.org/2003/05/soap-envelope";
		const string ServiceNamespace = "http://ws.newsletter.example/WebService/ExampleOpt";
		const string RequestNamespace = "http://schema.provider.example/NEWSLETTER";
		const string SoapType = "application/soap+xml; charset=utf-8";

		readonly string folder;
		readonly List<string> emails = new List<string>();

		public NewsletterServer(string dataFolder)
		{
			folder = dataFolder;
		}

		// The e-mails signed up since Start, in the order they came.
		public string[] Emails
		{
			get { lock (emails) return emails.ToArray(); }
		}

		protected override void Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			string email = ReadEmail(body);
			if (email == null)
			{
				Reply(response, 500, SoapType, Envelope("<soap12:Fault><soap12:Code><soap12:Value>soap12:Sender</soap12:Value></soap12:Code>"
					+ "<soap12:Reason><soap12:Text xml:lang=\"en\">The request could not be read.</soap12:Text></soap12:Reason></soap12:Fault>"));
				return;
			}
			lock (emails)
			{
				emails.Add(email);
				Directory.CreateDirectory(folder);
				File.AppendAllText(Path.Combine(folder, "newsletter-signups.txt"), email + "\n");
			}
			Reply(response, 200, SoapType, Envelope("<OptInSingleResponse xmlns=\"" + ServiceNamespace + "\" />"));
		}

		// The email attribute of the EmailSubmissionRequest document that is the text of Envelope/Body/OptInSingle/user,
		// or null when any of it is missing or not XML.
		static string ReadEmail(string body)
		{
			try
			{
				XmlDocument envelope = new XmlDocument();
				envelope.LoadXml(body);
				XmlNamespaceManager ns = new XmlNamespaceManager(envelope.NameTable);
				ns.AddNamespace("soap12", SoapNamespace);
				ns.AddNamespace("opt", ServiceNamespace);
				XmlNode user = envelope.SelectSingleNode("/soap12:Envelope/soap12:Body/opt:OptInSingle/opt:user", ns);
				if (user == null) return null;
				XmlDocument inner = new XmlDocument();
				inner.LoadXml(user.InnerText);
				XmlElement root = inner.DocumentElement;
				if (root.LocalName != "EmailSubmissionRequest" || root.NamespaceURI != RequestNamespace) return null;
				string email = root.GetAttribute("email").Trim();
				return email.Length > 0 ? email : null;
			}
			catch (XmlException)
			{
				return null;
			}
		}

		static string Envelope(string body)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap12:Envelope xmlns:soap12=\"" + SoapNamespace + "\"><soap12:Body>"
				+ body + "</soap12:Body></soap12:Envelope>";
		}
	}
}
