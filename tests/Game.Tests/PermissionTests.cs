/*
 * Exercises RuntimePermissions.RequestPermissions with a Listener that records each Success or
 * Failure call and the permission names it got. The tests cover duplicate permissions, an empty
 * request, and every device answer message sent straight to the RuntimePermissions object. The
 * answers are compared by exact text.
 */
using System.Collections.Generic;
using JALNEDOR;
using UnityEngine;
using Xunit;

public class PermissionTests : GameTest {

	class Listener : IRequestPermissionsEvent {
		public readonly List<string> calls = new List<string> ();
		public void Success (List<Permission> permissions) { calls.Add ("Success " + Names (permissions)); }
		public void Failure (List<Permission> permissions) { calls.Add ("Failure " + Names (permissions)); }
		/// <summary>
		/// A null list prints "null", so it can be told apart from an empty list, which would print
		/// nothing.
		/// </summary>
		static string Names (List<Permission> permissions) { return permissions == null ? "null" : string.Join (",", permissions); }
	}

	static Listener Request (params Permission[] permissions) {
		Listener listener = new Listener ();
		RuntimePermissions.RequestPermissions (listener, true, "Permission", "Please allow", "OK", permissions);
		return listener;
	}

	[Fact]
	public void RequestAsksEachPermissionOnceAndTheAllowedListSucceeds () {
		Listener listener = Request (Permission.Camera, Permission.ReadPhoneState, Permission.Camera, Permission.ReadPhoneState);
		// The answer is deferred: no callback happens until frames run.
		Assert.Empty (listener.calls);
		EngineLoop.Run (2);
		// Duplicates collapse to one entry each, kept in the order they first appear.
		Assert.Equal (new[] { "Success Camera,ReadPhoneState" }, listener.calls);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void RequestWithoutPermissionsFails () {
		Listener listener = Request ();
		EngineLoop.Run (2);
		Assert.Equal (new[] { "Failure null" }, listener.calls);
	}

	/// <summary>
	/// A result answer is a list of "name,code" pairs split by ';'. Code 0 counts as granted. A -1,
	/// a missing or empty code, or a non-number counts as not granted, and only those permissions
	/// are reported. For example, CAMERA,0;READ_PHONE_STATE,-1;RECORD_AUDIO,-1 fails with
	/// ReadPhoneState,RecordAudio. The other messages report a null list.
	/// </summary>
	[Theory]
	[InlineData ("OnAlreadyPermissionsRoot", null, "Success null")]
	[InlineData ("OnNoPermissionsRoot", null, "Failure null")]
	[InlineData ("OnRequestPermissionsErrorRoot", "denied by policy", "Failure null")]
	[InlineData ("OnRequestPermissionsResultErrorRoot", "bad result", "Failure null")]
	[InlineData ("OnRequestPermissionsResultRoot", "android.permission.CAMERA,0;android.permission.READ_PHONE_STATE,0", "Success Camera,ReadPhoneState")]
	[InlineData ("OnRequestPermissionsResultRoot", "android.permission.CAMERA,0;android.permission.READ_PHONE_STATE,-1;android.permission.RECORD_AUDIO,-1", "Failure ReadPhoneState,RecordAudio")]
	[InlineData ("OnRequestPermissionsResultRoot", "android.permission.CAMERA,0;android.permission.READ_PHONE_STATE", "Failure ReadPhoneState")]
	[InlineData ("OnRequestPermissionsResultRoot", "android.permission.CAMERA,0;android.permission.READ_PHONE_STATE,", "Failure ReadPhoneState")]
	[InlineData ("OnRequestPermissionsResultRoot", "android.permission.CAMERA,granted", "Failure Camera")]
	public void DeviceAnswersReachTheListener (string message, string value, string expected) {
		Listener listener = Request (Permission.Camera, Permission.ReadPhoneState, Permission.RecordAudio);
		GameObject receiver = ((RuntimePermissions)Object.FindObjectOfType (typeof (RuntimePermissions))).gameObject;
		// RequireReceiver turns a missing handler method into an error instead of a silent no-op.
		receiver.SendMessage (message, value, SendMessageOptions.RequireReceiver);
		Assert.Equal (new[] { expected }, listener.calls);
	}
}
