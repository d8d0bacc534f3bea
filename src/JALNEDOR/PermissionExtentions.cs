/*
 * Converts between Permission values and Android permission strings. It upper-snake-cases the enum
 * name after the android.permission. prefix, and converts back by scanning every value.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace JALNEDOR
{
	public static class PermissionExtentions
	{
		const string Prefix = "android.permission.";

		// ReadPhoneState -> android.permission.READ_PHONE_STATE
		public static string ToAndroidString(this Permission permission)
		{
			// Inserts an underscore wherever a lowercase letter is followed by an uppercase one,
			// so UseSip becomes USE_SIP.
			return Prefix + Regex.Replace(permission.ToString(), "(?<=[a-z])(?=[A-Z])", "_").ToUpperInvariant();
		}

		public static string[] ToStringArray(List<Permission> permissions)
		{
			return permissions.ConvertAll(p => p.ToAndroidString()).ToArray();
		}

		public static Permission ToPermission(this string permission)
		{
			foreach (Permission p in Enum.GetValues(typeof(Permission)))
			{
				// Any string that matches no value gives None.
				if (p != Permission.None && p.ToAndroidString() == permission)
					return p;
			}
			return Permission.None;
		}
	}
}
