/*
 * Holds compile-time constants for the newsletter bundle id and service endpoint and for the
 * iPhone ads feed address.
 */
using UnityEngine;

public class ProjectSettings {
	
	public const string NEWSLETTER_BUNDLE_ID = "YOUR_NEWSLETTER_BUNDLE_ID";
	public const string NEWSLETTER_SERVER = "https://newsletter.example/WebService/DD/MobileApp/MobileApp.asmx";
	
	public const string ADS_URL_IPHONE = "http://apps.example/mobile/Cars2WorldGrandPrixReadandRaceiPhone.xml";
	
}
