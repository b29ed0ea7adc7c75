/*
 * Contract for platform services such as navigation, version, culture, device details, logging,
 * localized text, font scale, the OCR image and event tracking.
 */
namespace ZalleTo {
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

public interface IGlobals {
	void Navigate (string url);

	bool IsForeign ();

	string GetVersion ();

	string GetCulture ();

	string GetLocalizedPrice (string price);

	string GetDeviceName ();

	string GetDeviceString ();

	void LogMessage (string tag, string msg);

	void LogException (string tag, Exception ex);

	string GetLocalizedString (string key);

	decimal GetFontScale ();

	byte[] GetOCRImage ();

	/// <summary>
	/// Callers may leave out value; it then defaults to an empty string.
	/// </summary>
	void TrackEvent (string category, string action, string label, string value = ""); 
}

}
