/*
 * Sends a newsletter opt-in as a SOAP 1.2 POST. CreateSubscriber makes a new GameObject holding
 * this component with userMail set, and the caller then runs DoSubscribe to start the request
 * coroutine. Destroy disposes the request and removes the object. The request body carries the
 * e-mail, bundleId, the device's unique identifier and a platform name.
 */
using UnityEngine;
using System.Collections;

public class NewsletterSubscriber : MonoBehaviour {

	public string bundleId  = "YOUR_BUNDLE_ID";
	public string deviceName = string.Empty;
	public string requestServer = "https://newsletter.example/WebService/DD/MobileApp/MobileApp.asmx";
	public string userMail;
	public bool destroyWhenFinished = false;
	[System.NonSerialized]	public WWW wwwRequest = null;
	
	protected byte[] CreateXmlRequest()
	{
		string deviceId = SystemInfo.deviceUniqueIdentifier;
		// When the lower-cased OS string contains "iphone" or "android", it becomes "iOS" or
		// "Android". Otherwise the lower-cased OS string itself is sent.
		deviceName = SystemInfo.operatingSystem.ToLower();
		
		if(deviceName.Contains("iphone"))	deviceName = "iOS";
		else if(deviceName.Contains("android"))		deviceName = "Android";
		
		// The e-mail is escaped for the inner request's attribute, then again for the <user> text that carries it.
		string email = System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(userMail));
		// The inner EmailSubmissionRequest is a whole XML document carried as escaped text inside
		// the user element, which is why its markup appears as entities and its attribute values
		// are delimited by &apos;.
		string xmlRequest = @"<?xml version=""1.0"" encoding=""utf-8""?><soap12:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap12=""http://www.w3.org/2003/05/soap-envelope""><soap12:Body><OptInSingle xmlns=""http://ws.newsletter.example/WebService/ExampleOpt""><user>&lt;?xml version=&quot;1.0&quot; encoding=&quot;UTF-8&quot;?&gt;&lt;EmailSubmissionRequest xmlns=&apos;http://schema.provider.example/NEWSLETTER&apos; email=&apos;"+email+@"&apos; bundleID=&apos;"+ bundleId +@"&apos; deviceID=&apos;"+deviceId+@"&apos; deviceName=&apos;"+deviceName+@"&apos;&gt;&lt;/EmailSubmissionRequest&gt;</user></OptInSingle></soap12:Body></soap12:Envelope>";
		
		return  (new System.Text.UTF8Encoding()).GetBytes(xmlRequest);
	}
	
	public Coroutine DoSubscribe()
	{
		return StartCoroutine(SubscribeRequest());
	}
	
	protected IEnumerator SubscribeRequest()
	{
		Hashtable postHeaders = new Hashtable();
		postHeaders["Content-Type"] = "application/soap+xml;";
		
		// Passing post data makes WWW send a POST with these headers. The yield below resumes when
		// the response or an error arrives.
		wwwRequest = new WWW(requestServer,CreateXmlRequest(),postHeaders);
	
		yield return wwwRequest;
		
		if(wwwRequest.error != null)
		{
		}
		else
		{
			foreach(System.Collections.Generic.KeyValuePair<string,string> keyPair in wwwRequest.responseHeaders)
			{
			}
		}
	}
	
	/// <summary>
	/// Inside this parameterless method, Destroy(gameObject) resolves to UnityEngine.Object.Destroy
	/// rather than to this method.
	/// </summary>
	public void Destroy()
	{
		if(wwwRequest != null) wwwRequest.Dispose();
		wwwRequest = null;
		
		Destroy(gameObject);
	}
	
	public static NewsletterSubscriber CreateSubscriber(string userMail)
	{
		GameObject subscriberGO = new GameObject("NewsletterSubscriber",typeof(NewsletterSubscriber));
		
		NewsletterSubscriber subscriber = subscriberGO.GetComponent<NewsletterSubscriber>();
		
		subscriber.userMail = userMail;
		return subscriber;
	}
	
	
}
