/*
 * Reads facts about the device. Model and id come from Unity's SystemInfo, and a MAC address comes
 * from the network interfaces. Advertising id, country and version come from static methods of the
 * Android class ClassName. Each Java-backed property makes a new call on every read, and nothing
 * is cached.
 */
using System.Net.NetworkInformation;
using UnityEngine;

namespace Cross.Android {
	public static class UserData {
		public const string ClassName = "com.obveza.cross.UserData";

		public static string DeviceModel { get { return SystemInfo.deviceModel; } }
		public static string DeviceId { get { return SystemInfo.deviceUniqueIdentifier; } }
		public static string MacAddress {
			get {
				// Returns the address of the first non-loopback interface that has one, as hex
				// digits without separators. It returns empty when no interface qualifies.
				foreach (NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces ()) {
					string address = network.GetPhysicalAddress ().ToString ();
					if (network.NetworkInterfaceType != NetworkInterfaceType.Loopback && address.Length > 0) {
						return address;
					}
				}
				return string.Empty;
			}
		}
		public static string AdvertisingId { get { return new AndroidJavaClass (ClassName).CallStatic<string> ("getAdvertisingId"); } }
		public static string CountryCode { get { return new AndroidJavaClass (ClassName).CallStatic<string> ("getCountry"); } }
		public static string CountryCodeSim { get { return new AndroidJavaClass (ClassName).CallStatic<string> ("getSimCountryIso"); } }
		public static string CountryCodeSimOrLanguage {
			get {
				string sim = CountryCodeSim;
				if (!string.IsNullOrEmpty (sim)) {
					return sim;
				}
				// With no SIM country, a Japanese system language gives "jp" and any other
				// language gives the lower-cased locale country, for example "US" becomes "us".
				return Application.systemLanguage == SystemLanguage.Japanese ? "jp" : CountryCode.ToLower ();
			}
		}
		public static int VersionCode { get { return new AndroidJavaClass (ClassName).CallStatic<int> ("getVersionCode"); } }
		public static string VersionName { get { return new AndroidJavaClass (ClassName).CallStatic<string> ("getVersionName"); } }
	}
}
