/*
 * Exercises the UtilityOld helpers and the Utility device properties on objects built inside each
 * test. Make creates a GameObject under an optional parent, with local position x, y and local
 * scale width, height; the rectangle and sort helpers read that scale as the object's size. With
 * adds a component to such an object. Most tests assert exact numbers worked out from those
 * positions and scales. Two tests restore LC_ALL or delete their file in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class UtilityTests : GameTest {

	static GameObject Make (string name, GameObject parent, float x = 0f, float y = 0f, float width = 1f, float height = 1f) {
		GameObject go = new GameObject (name);
		// A null parent leaves the object at the scene root.
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3 (x, y, 0f);
		go.transform.localScale = new Vector3 (width, height, 1f);
		return go;
	}

	static T With<T> (string name, GameObject parent, float x, float y, float width, float height) where T : Component {
		return Make (name, parent, x, y, width, height).AddComponent<T> ();
	}

	[Fact]
	public void ObjectsAreCopiedAndDestroyed () {
		GameObject panel = Make ("Panel", null);
		GameObject item = Make ("Item", panel, 3f, 4f, 2f, 2f);
		With<UILabel> ("Label", item, 0f, 0f, 1f, 1f).text = "Stage 1";
		// The copy keeps the plain name, the same parent, position and scale, and a child label
		// with the same text.
		GameObject copy = UtilityOld.CopyGameObject (item);
		Assert.NotSame (item, copy);
		Assert.Equal ("Item", copy.name);
		Assert.Same (panel.transform, copy.transform.parent);
		Assert.Equal (new Vector3 (3f, 4f, 0f), copy.transform.localPosition);
		Assert.Equal (new Vector3 (2f, 2f, 1f), copy.transform.localScale);
		Assert.Equal ("Stage 1", copy.transform.FindChild ("Label").GetComponent<UILabel> ().text);
		Assert.Null (UtilityOld.CopyTransform (null));
		// A second copy, used only as input to ListCrean below.
		Transform second = UtilityOld.CopyTransform (item.transform);
		// Destroy detaches and renames the object at once; the object is gone only after the next
		// frame.
		UtilityOld.Destroy (copy);
		Assert.Null (copy.transform.parent);
		Assert.Equal ("DestroyObject", copy.name);
		// ListCrean returns an empty list. After the next frame, both objects it was given read as
		// null, like the destroyed copy.
		List<GameObject> list = UtilityOld.ListCrean (new List<GameObject> { second.gameObject, item });
		Assert.Empty (list);
		EngineLoop.Run (1);
		// Destroyed objects compare equal to null through UnityEngine.Object's == operator.
		Assert.True (copy == null && second == null && item == null);
		Assert.Equal (0, panel.transform.childCount);
	}

	[Fact]
	public void ChildrenAreFoundByNameAndTag () {
		GameObject root = Make ("Root", null);
		GameObject a = Make ("A", root);
		GameObject b = Make ("Target", a);
		GameObject c = Make ("C", root);
		GameObject d = Make ("D", c);
		b.tag = c.tag = d.tag = "Item";
		// The search goes below direct children, since Target is a grandchild of Root.
		Assert.Same (b, UtilityOld.GetGlobalChild (root, "Target"));
		Assert.Null (UtilityOld.GetGlobalChild (root, "Missing"));
		// Tagged objects come back depth-first with each parent before its child: b, then c, then
		// c's child d.
		Assert.Equal (new[] { b, c, d }, UtilityOld.GetGlobalTagChildren (root, "Item"));
		// GetAllChildren lists children before their parents: b, a, d, c.
		Assert.Equal (new[] { b, a, d, c }, UtilityOld.GetAllChildren (root));
	}

	[Theory]
	[InlineData ("12.5", true)]
	[InlineData ("-3", true)]
	[InlineData ("1e3", true)]
	[InlineData ("abc", false)]
	[InlineData ("", false)]
	public void NumericTextIsRecognised (string text, bool numeric) {
		// An exponent such as 1e3 counts as numeric; the empty string does not.
		Assert.Equal (numeric, UtilityOld.IsNumeric (text));
	}

	[Fact]
	public void TextIsJoinedSearchedAndFilled () {
		// Null and empty parts are skipped.
		Assert.Equal ("ab", UtilityOld.StringUnion ("a", null, "", "b"));
		Assert.True (UtilityOld.HasString ("bubble bunny", "bunny"));
		// An empty search text gives false.
		Assert.False (UtilityOld.HasString ("bubble", ""));
		Assert.Equal ("Bunny has 3 stars\nnow", UtilityOld.ReplaceText ("#1 has #2 stars\nnow", "Bunny", 3));
		// #10 takes the tenth argument rather than #1 followed by a 0, giving 'a/j'.
		Assert.Equal ("a/j", UtilityOld.ReplaceText ("#1/#10", "a", "b", "c", "d", "e", "f", "g", "h", "i", "j"));
		// Digits are joined across letters, so 12 and 3 give 123; no digits gives 0.
		Assert.Equal (123, UtilityOld.IntegerExtract ("stage12a3"));
		Assert.Equal (0, UtilityOld.IntegerExtract ("stage"));
	}

	[Theory]
	[InlineData ("aAaAa", "a", "b", 2, false, "bAbAa")]
	[InlineData ("aAaAa", "a", "b", 2, true, "bbaAa")]
	[InlineData ("aAaAa", "a", "b", -1, true, "bbbbb")]
	[InlineData ("aaa", "a", "b", 0, false, "aaa")]
	[InlineData ("abc", "", "x", 1, false, "abc")]
	public void StringReplaceReplacesAtMostCountTimes (string input, string oldValue, string newValue, int count, bool ignoreCase, string expected) {
		// count caps replacements from the left; -1 removes the cap and 0 changes nothing. For
		// 'aAaAa' with count 2, the a at positions 0 and 2 are replaced, or with ignoreCase the
		// first two letters. An empty oldValue leaves the input as it was.
		Assert.Equal (expected, UtilityOld.StringReplace (input, oldValue, newValue, count, ignoreCase));
	}

	[Theory]
	[InlineData ("a<tag>x</tag>b<tag>y</tag>", null, "x|y")]
	[InlineData ("<tag>x</tag><tag>y</tag><tag>x</tag>", null, "x|y|x")]
	[InlineData ("<b>bold\nline</b> and <b>more</b>", "b", "bold\nline|more")]
	[InlineData ("no tags", null, "")]
	public void TagStringsAreExtracted (string text, string tag, string expected) {
		// An empty expected string stands for no matches.
		string[] inner = expected == "" ? new string[0] : expected.Split ('|');
		Assert.Equal (inner, tag == null ? UtilityOld.GetTagString (text) : UtilityOld.GetTagString (text, tag));
		// Without a tag, the helper's default GET_TAG_STRING is used. GetTagStringHas returns each
		// inner text wrapped in its tags; matches may span a newline and repeats are kept.
		tag = tag ?? UtilityOld.GET_TAG_STRING;
		Assert.Equal (inner.Select (s => "<" + tag + ">" + s + "</" + tag + ">"), UtilityOld.GetTagStringHas (text, tag));
	}

	[Fact]
	public void ShiftJisBytesBecomeText () {
		byte[] bytes = { 0x42, 0x75, 0x6E, 0x6E, 0x79, 0x82, 0xB1, 0x82, 0xF1, 0x82, 0xC9, 0x82, 0xBF, 0x82, 0xCD };
		Assert.Equal ("Bunnyこんにちは", UtilityOld.EncodeShiftJisToUnicode8 (bytes));
	}

	[Fact]
	public void JapaneseTextIsKeptInPlayerPrefs () {
		UtilityOld.SaveJapanese ("playerName", "うさぎのバニー");
		// A value written before Fresh on the data path must read back after it, and a missing key
		// gives the default.
		Fresh (dataPath);
		Assert.Equal ("うさぎのバニー", UtilityOld.GetJapanese ("playerName", "guest"));
		Assert.Equal ("guest", UtilityOld.GetJapanese ("missing", "guest"));
	}

	[Fact]
	public void InvisibleHidesAndVisibleShowsAgain () {
		GameObject window = Make ("Window", null);
		window.AddComponent<UISprite> ();
		window.AddComponent<BoxCollider> ();
		UISlicedSprite button = With<UISlicedSprite> ("Button", window, 0f, 0f, 1f, 1f);
		BoxCollider buttonCollider = button.gameObject.AddComponent<BoxCollider> ();
		UILabel label = With<UILabel> ("Label", window, 0f, 0f, 1f, 1f);
		UIFilledSprite gauge = With<UIFilledSprite> ("Gauge", window, 0f, 0f, 1f, 1f);
		MeshRenderer icon = With<MeshRenderer> ("Icon", button.gameObject, 0f, 0f, 1f, 1f);
		// Seven switches are checked: the window's sprite and collider, the button's sprite and
		// collider, the label, the gauge, and the icon's renderer two levels down. All must turn
		// off and then come back on.
		Func<bool[]> state = () => new[] { window.GetComponent<UISprite> ().enabled, window.collider.enabled, button.enabled, buttonCollider.enabled, label.enabled, gauge.enabled, icon.enabled };
		UtilityOld.Invisible (window);
		Assert.All (state (), on => Assert.False (on));
		UtilityOld.Visible (window);
		Assert.All (state (), on => Assert.True (on));
	}

	[Fact]
	public void DragCamerasAreWiredToTheDraggableCamera () {
		GameObject root = Make ("UI Root", null);
		UIDraggableCamera draggable = Make ("DragCamera", root).AddComponent<UIDraggableCamera> ();
		GameObject panel = Make ("Panel", root);
		GameObject first = Make ("Icon1", panel);
		first.AddComponent<BoxCollider> ();
		GameObject second = Make ("Icon2", first);
		second.AddComponent<BoxCollider> ();
		GameObject title = Make ("Title", panel);
		// Passing panel as the camera argument uses the UIDraggableCamera under UI Root. Only
		// objects with a BoxCollider, at any depth, get a UIDragCamera.
		UtilityOld.SetDragCamera (panel, panel);
		Assert.Same (draggable, first.GetComponent<UIDragCamera> ().draggableCamera);
		Assert.Same (draggable, second.GetComponent<UIDragCamera> ().draggableCamera);
		Assert.Null (title.GetComponent<UIDragCamera> ());
		UIDraggableCamera other = Make ("OtherCamera", null).AddComponent<UIDraggableCamera> ();
		// A second call with another camera rewires the existing UIDragCamera components and still
		// skips Title.
		UtilityOld.SetDragCamera (panel, other);
		Assert.Same (other, second.GetComponent<UIDragCamera> ().draggableCamera);
		Assert.Null (title.GetComponent<UIDragCamera> ());
	}

	[Theory]
	[InlineData (UIWidget.Pivot.TopLeft, 100f, 50f)]
	[InlineData (UIWidget.Pivot.Top, 80f, 50f)]
	[InlineData (UIWidget.Pivot.Center, 80f, 55f)]
	[InlineData (UIWidget.Pivot.Right, 60f, 55f)]
	[InlineData (UIWidget.Pivot.BottomRight, 60f, 60f)]
	public void LabelRectFollowsItsPivot (UIWidget.Pivot pivot, float left, float top) {
		GameObject panel = Make ("Panel", null, 50f, 0f, 2f, 2f);
		// The label sits at world (100, 50): x is the panel's 50 plus 25 × 2, and y is 25 × 2. The
		// rect is 40 by 10 for 'abcd' at this scale.
		UILabel label = With<UILabel> ("Label", panel, 25f, 25f, 5f, 5f);
		label.text = "abcd";
		label.pivot = pivot;
		// The pivot moves the rect relative to that point. Top subtracts half the width (100 − 20
		// = 80) and Right the whole width (60); Center adds half the height to the top (55) and
		// Bottom the whole height (60).
		Assert.Equal (new Rect (left, top, 40f, 10f), UtilityOld.GetUILabelObjectRect (label.gameObject));
	}

	[Fact]
	public void GroupRectsAreMeasured () {
		GameObject list = Make ("List", null);
		With<UISprite> ("Sprite", list, 0f, 0f, 100f, 20f);
		With<BoxCollider> ("Button", list, 0f, -50f, 80f, 30f);
		GameObject quad = UtilityOld.CreateTextureMaterial ("Picture", list);
		Assert.Same (list.transform, quad.transform.parent);
		// A new quad has no texture and measures as an empty rect.
		Assert.Null (quad.renderer.material.mainTexture);
		Assert.Equal (new Rect (0f, 0f, 0f, 0f), UtilityOld.GetTextureObjectRect (quad));
		quad.renderer.material.mainTexture = new Texture2D (60, 10);
		quad.transform.localPosition = new Vector3 (0f, 50f, 0f);
		quad.transform.localScale = new Vector3 (60f, 10f, 1f);
		// With a texture the rect is centred on the position: left is 0 − 60/2 = −30 and top is 50
		// + 10/2 = 55.
		Assert.Equal (new Rect (-30f, 55f, 60f, 10f), UtilityOld.GetTextureObjectRect (quad));
		// The group spans all three children: left −50 from the 100-wide sprite, top 55 from the
		// quad, and 120 tall down to the button's bottom at −50 − 30/2 = −65.
		Assert.Equal (new Rect (-50f, 55f, 100f, 120f), UtilityOld.GetObjectRect (list));
		Assert.Equal (new Vector2 (100f, 60f), UtilityOld.GetObjectVerticalSize (list));
		Assert.Equal (-65f, UtilityOld.GetObjectBottomPosition (list));
		// Both material helpers return materials without a texture.
		Assert.Null (UtilityOld.CreateTextureMaterial ().mainTexture);
		Assert.Null (UtilityOld.GetUnlitAlpha ().mainTexture);
	}

	[Fact]
	public void VerticalSortStacksChildrenUnderTheTopAndStretchesTheBackground () {
		GameObject window = Make ("Window", null);
		Transform back = Make ("Background", window, 0f, 0f, 200f, 50f).AddComponent<UISlicedSprite> ().transform;
		Transform a = With<UISprite> ("A", window, 0f, -100f, 100f, 20f).transform;
		Transform b = With<UISprite> ("B", window, 0f, 100f, 80f, 30f).transform;
		Transform line = With<UISprite> ("partition", window, 0f, 0f, 150f, 4f).transform;
		// Children stack by their old y, highest first, with no gaps from the background's top
		// edge 0 + 50/2 = 25. That puts B (30 high) at 10, the partition (4 high) at −7 and A (20
		// high) at −19.
		UtilityOld.SetVerticalSort (window);
		Assert.Equal (new[] { 10f, -7f, -19f }, new[] { b.position.y, line.position.y, a.position.y });
		// The partition is renamed with a capital letter and a number.
		Assert.Equal ("Partition_1", line.name);
		// The background grows to the stack's height, 30 + 4 + 20 = 54, and centres on it at (25 +
		// (−29)) / 2 = −2.
		Assert.Equal (new Vector3 (200f, 54f, 1f), back.localScale);
		Assert.Equal (-2f, back.position.y);
		Assert.Same (window.transform, back.parent);
		// The base object in the list is skipped and the rest stack from its top at 25, putting A
		// at 15 and B at −10.
		UtilityOld.SortOgjectPivotTop (back.gameObject, new List<GameObject> { a.gameObject, back.gameObject, b.gameObject });
		Assert.Equal (new[] { 15f, -10f }, new[] { a.position.y, b.position.y });
	}

	[Fact]
	public void HorizontalSortLinesChildrenUpFromTheRight () {
		GameObject bar = Make ("Bar", null);
		Transform back = Make ("Background", bar, 0f, 0f, 50f, 10f).transform;
		Transform a = With<UISprite> ("A", bar, -100f, 0f, 20f, 30f).transform;
		Transform b = With<UISprite> ("B", bar, 100f, 5f, 40f, 10f).transform;
		Transform line = With<UISprite> ("Partition", bar, 0f, 0f, 4f, 20f).transform;
		// Children line up by their old x, rightmost first, from the background's right edge at
		// 25. That puts B (40 wide) at 5, the partition (4 wide) at −17 and A (20 wide) at −29; y
		// is kept.
		UtilityOld.SetHorizontalSort (bar);
		Assert.Equal (new[] { 5f, -17f, -29f }, new[] { b.position.x, line.position.x, a.position.x });
		Assert.Equal (5f, b.position.y);
		Assert.Equal ("Partition_1", line.name);
		// The background spans 40 + 4 + 20 = 64 wide and is as tall as the tallest child, 30; it
		// centres at (25 + (−39)) / 2 = −7.
		Assert.Equal (new Vector3 (64f, 30f, 1f), back.localScale);
		Assert.Equal (-7f, back.position.x);
	}

	[Fact]
	public void TextFileIsReadAsOneString () {
		string name = "utility-test-" + Guid.NewGuid ().ToString ("N") + ".txt";
		// A unique name under Application.dataPath avoids clashing with other files, and the
		// finally block removes the file even when the assertion fails.
		string path = Path.Combine (Application.dataPath, name);
		File.WriteAllText (path, "line one\nline two\n");
		try {
			// Line breaks are dropped, not replaced by spaces.
			Assert.Equal ("line oneline two", UtilityOld.GetTextFileToString (name));
		} finally {
			File.Delete (path);
		}
	}

	[Theory]
	[InlineData (0, new[] { 9, 1, 2, 3 })]
	[InlineData (1, new[] { 1, 9, 2, 3 })]
	[InlineData (3, new[] { 1, 2, 3, 9 })]
	public void InsertCollectionGrowsTheArray (int index, int[] expected) {
		// Index 3, the old length, appends at the end.
		Assert.Equal (expected, UtilityOld.InsertCollection (index, 9, new[] { 1, 2, 3 }));
	}

	[Theory]
	[InlineData ("ja_JP.UTF-8", true, "JP")]
	[InlineData ("en_US.UTF-8", false, "US")]
	[InlineData ("en_GB.UTF-8", false, "GB")]
	public void CountryComesFromTheDevice (string locale, bool japanese, string country) {
		string saved = Environment.GetEnvironmentVariable ("LC_ALL");
		Environment.SetEnvironmentVariable ("LC_ALL", locale);
		try {
			// Japanese and the country code follow LC_ALL, and both sim variants give the country
			// in lower case.
			Assert.Equal (japanese, Utility.Japanese);
			Assert.Equal (country, Utility.CountryCode);
			Assert.Equal (country.ToLower (), Utility.CountryCodeSim);
			Assert.Equal (country.ToLower (), Utility.CountryCodeSimOrLanguage);
		} finally {
			Environment.SetEnvironmentVariable ("LC_ALL", saved);
		}
	}

	[Fact]
	public void DeviceIdFallsBackFromTheDeviceToTheMacToTheSavedOne () {
		// The saved id is set first so the fallback has a value to return.
		Utility.DeviceId = "saved-id";
		string device = SystemInfo.deviceUniqueIdentifier;
		Assert.False (string.IsNullOrEmpty (device));
		Assert.Equal (device, Utility.DeviceId);
		// With an empty deviceid.txt in the data path, the id is expected to be the MAC address,
		// or the saved id when the MAC is empty.
		File.WriteAllText (Path.Combine (dataPath, "deviceid.txt"), "");
		string mac = Cross.Android.UserData.MacAddress;
		Assert.Equal (mac != "" ? mac : "saved-id", Utility.DeviceId);
	}

	[Fact]
	public void DeviceModelAndVersionComeFromTheDevice () {
		Assert.Equal (SystemInfo.deviceModel, Utility.DeviceModel);
		// The advertising id must differ from the model, and the device log must show the
		// advertising-id call.
		Assert.NotEqual (Utility.DeviceModel, Utility.AdvertisingId);
		Assert.Contains ("com.obveza.cross.UserData.getAdvertisingId()", device.ToString ());
		// A positive version code and a non-empty version name are required.
		Assert.True (Utility.VersionCode > 0);
		Assert.False (string.IsNullOrEmpty (Utility.VersionName));
	}
}
