/*
 * Provides static access to device and locale data from the Android bridge, plus a device id that
 * falls back to a value kept in PlayerPrefs.
 */
using UnityEngine;
using System.Net.Security;
using System.Net.Sockets;

using Cross;
using Cross.IO;

using System.Xml;
using System.Xml.Serialization;	//名前空間追加が必要

using JsonFx.Json;



public class Test {
	public const string DEVICE_ID = "123456789";
	public const string COUNTRY = "JP";
}

public class Utility : Singleton<Utility> {

	/// <summary>
	/// The country code is lower-cased before the comparison, so "JP" and "jp" both count as
	/// Japanese.
	/// </summary>
	public static bool Japanese {get{ return CountryCode.ToLower () == "jp";}}

	public static string AdvertisingId {
		get{ return Cross.Android.UserData.AdvertisingId;}		
	}

	/// <summary>
	/// The device id falls back in order: the device id, then the MAC address, then the stored
	/// PlayerPrefs value, then an empty string.
	/// </summary>
	public static string DeviceId { get {
			string deviceId = Cross.Android.UserData.DeviceId;
			if (!string.IsNullOrEmpty (deviceId)) {
				return deviceId;
			}
			deviceId = Cross.Android.UserData.MacAddress;
			if (!string.IsNullOrEmpty (deviceId)) {
				return deviceId;
			}
			deviceId = UnityEngine.PlayerPrefs.GetString (DeviceIdKey, string.Empty);
			return deviceId;
		}
		// Setting the id only changes the stored PlayerPrefs value, and the getter reads that
		// value only when both bridge values are empty.
		set { 
			PlayerPrefs.SetString (DeviceIdKey, value); 
			PlayerPrefs.Save ();}
	}
	public static string DeviceModel {get { return Cross.Android.UserData.DeviceModel;}}
	public static string CountryCode {get { return Cross.Android.UserData.CountryCode;}}
	public static string CountryCodeSim {get { return Cross.Android.UserData.CountryCodeSim;}}
	public static string CountryCodeSimOrLanguage {get { return Cross.Android.UserData.CountryCodeSimOrLanguage;}}	
	public static int VersionCode {get { return Cross.Android.UserData.VersionCode;}}
	public static string VersionName {get { return Cross.Android.UserData.VersionName;}}

	const string DeviceIdKey = "Utility.DeviceIdKey";
}
