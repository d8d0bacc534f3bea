/*
 * Asks the Android side for runtime permissions and turns its replies into success or failure
 * calls on a listener. One hidden, persistent GameObject is created on first use, and its name is
 * passed to the Java plugin. The public On...Root methods handle the replies. Each request
 * replaces the stored listener, so only the latest caller hears results.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR
{
	public class RuntimePermissions : MonoBehaviour
	{
		static RuntimePermissions _instance = null;
		IRequestPermissionsEvent _iRequestPermissionsEvent = null;

		/// <summary>
		/// Separators for the reply text: ";" between entries, "," between a permission name and
		/// its result code.
		/// </summary>
		static readonly string[] Split = { ";", "," };
		
		public static void RequestPermissions(IRequestPermissionsEvent iRequestPermissionsEvent, bool useDialog, string title, string message, string button, params Permission[] permissions)
		{
			if (_instance == null)
			{
				GameObject gameObject = new GameObject("RequestPermissions_");
				// The instance ID makes the object name unique, so replies sent by name reach this
				// object.
				gameObject.name += gameObject.GetInstanceID();
				DontDestroyOnLoad(gameObject);
				_instance = gameObject.AddComponent<RuntimePermissions>();
			}

			_instance._iRequestPermissionsEvent = iRequestPermissionsEvent;

			List<Permission> permissionsList = new List<Permission>(permissions);
			// Removes later duplicates and keeps the first of each, so [A, B, A] becomes [A, B].
			for (int i = 0, length = permissionsList.Count; i < length; i++)
			{
				for (int j = permissionsList.Count - 1; j > i; j--)
				{
					if (permissionsList[i] == permissionsList[j])
					{
						permissionsList.RemoveAt(j);
					}
				}
			}

			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.obveza.runtimepermissions.RuntimePermissions");
			androidJavaClass.CallStatic("requestPermissions", useDialog, _instance.gameObject.name, title, message, button, PermissionExtentions.ToStringArray(permissionsList));
			androidJavaClass.Dispose();
		}

		public void OnNoPermissionsRoot()
		{
			Debug.Log("RuntimePermissions.OnNoPermissionsRoot()");

			if (this._iRequestPermissionsEvent == null)
				return;

			this._iRequestPermissionsEvent.Failure(null);
		}

		public void OnAlreadyPermissionsRoot()
		{
			Debug.Log("RuntimePermissions.OnAlreadyPermissionsRoot()");

			if (this._iRequestPermissionsEvent == null)
				return;

			this._iRequestPermissionsEvent.Success(null);
		}

		public void OnRequestPermissionsResultRoot(string permissionResult)
		{
			Debug.Log("RuntimePermissions.OnRequestPermissionsResultRoot(string permissionResult) : " + (permissionResult == null ? string.Empty : permissionResult));

			if (this._iRequestPermissionsEvent == null)
				return;

			// A reply looks like "NAME,code;NAME,code".
			string[] results = permissionResult.Split(new string[] { Split[0] }, StringSplitOptions.None);
			if (results == null || results.Length == 0)
			{
				this._iRequestPermissionsEvent.Failure(null);
				return;
			}

			List<Permission> successList = new List<Permission>();
			List<Permission> failureList = new List<Permission>();

			for (int i = 0, length = results.Length; i < length; i++)
			{
				string[] values = results[i].Split(new string[] { Split[1] }, StringSplitOptions.None);

				if (values == null || values.Length == 0)
					continue;

				string permission = values[0];

				// A missing or unparsable code stays -1 and counts as a failure; only 0 counts as
				// granted.
				int result = -1;
				if (values.Length > 1)
					if (!int.TryParse(values[1], out result))
						result = -1;

				if (result == 0)
					successList.Add(permission.ToPermission());
				else
					failureList.Add(permission.ToPermission());
			}

			// "X,0;Y,-1" gives Failure([Y]); Success gets the granted list only when nothing
			// failed.
			if (failureList.Count == 0)
				this._iRequestPermissionsEvent.Success(successList);
			else
				this._iRequestPermissionsEvent.Failure(failureList);
		}

		public void OnRequestPermissionsErrorRoot(string error)
		{
			Debug.Log("RuntimePermissions.OnRequestPermissionsErrorRoot : " + (error == null ? string.Empty : error));

			if (this._iRequestPermissionsEvent == null)
				return;

			this._iRequestPermissionsEvent.Failure(null);
		}

		public void OnRequestPermissionsResultErrorRoot(string error)
		{
			Debug.Log("RuntimePermissions.OnRequestPermissionsResultErrorRoot : " + (error == null ? string.Empty : error));

			if (this._iRequestPermissionsEvent == null)
				return;

			this._iRequestPermissionsEvent.Failure(null);
		}
	}
}
