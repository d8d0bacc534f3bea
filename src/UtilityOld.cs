/*
 * Static helpers for a Unity scene built from UI widgets (UISprite, UILabel and similar): they
 * copy and destroy objects and walk transform hierarchies to switch colliders, renderers and
 * widgets on or off. They also measure world-space rectangles of textures, labels, sprites and box
 * colliders, and stack children under a direct child named "Background". Every Rect built here
 * uses the same convention: x is the left edge, y is the top edge, and height extends downward.
 * The per-component Rect helpers are tried in a fixed order, and the first one with a positive
 * size decides an object's extent. The layout methods build on these measurements, and the string
 * helpers (StringUnion, StringReplace, HasString) feed the tag extraction routines. Other members
 * handle PlayerPrefs text storage, number parsing, text files and array growth.
 */
using UnityEngine; 
using JsonFx.Json; 
using System.Collections.Generic; 
using System.IO; 
using System.Text; 
using System.Text.RegularExpressions; 
using System.Globalization; 
 
/// <summary>
/// All members are static. Deriving from MonoBehaviour gives unqualified access to Instantiate. The
/// class's own static Destroy hides the inherited one, so the engine call is written as
/// Object.Destroy inside this class.
/// </summary>
public class UtilityOld : MonoBehaviour 
{ 
	//===================================================================================== 
	//////////////////////////////////////////////////////////////////////////////// 
	public const string GET_TAG_STRING = "tag"; 
	//========================================================================= 
	// Vector3に新しいインスタンスを作る. 
	//========================================================================= 
	public static Vector3 NewVector3 (Vector3 v) 
	{ 
		// Vector3 is a value type, so this gives the same result as plain assignment; the copy is
		// built field by field.
		return new Vector3 (v.x, v.y, v.z); 
	} 
 
	//========================================================================= 
	// Quaternionに新しいインスタンスを作る. 
	//========================================================================= 
	public static Quaternion NewQuaternion (Quaternion q) 
	{ 
		// Same field-by-field copy as NewVector3, for the four quaternion components.
		return new Quaternion (q.x, q.y, q.z, q.w); 
	} 
 
	//========================================================================= 
	// ゲームオブジェクトをコピーする. 
	//========================================================================= 
	public static GameObject CopyGameObject (GameObject original) 
	{ 
		// Instantiate clones the object with all its children, but the clone lands at the scene
		// root with a "(Clone)" suffix. The lines below restore the original name and parent.
		GameObject newObj = Instantiate (original) as GameObject; 
		newObj.name = original.name; 
		// Setting parent keeps the world position, rotation and scale. Local scale and position
		// are therefore reassigned afterwards so they match the original's local values under the
		// same parent.
		newObj.transform.parent = original.transform.parent; 
		newObj.transform.localScale = NewVector3 (original.transform.localScale); 
		newObj.transform.localPosition = NewVector3 (original.transform.localPosition); 
		return newObj; 
	} 
 
	//========================================================================= 
	// Transformをコピーする. 
	//========================================================================= 
	public static Transform CopyTransform (Transform original) 
	{ 
		// Null input returns null instead of throwing. Any non-null Transform is cloned through
		// its whole GameObject, children included.
		if (original == null) 
			return null; 
		return CopyGameObject (original.gameObject).transform; 
	} 
 
	//========================================================================= 
	// GameObjectを破棄します. 
	//========================================================================= 
	public static void Destroy (Object obj) 
	{ 
		//GameObjectの場合. 
		if (obj.GetType ().Name == "GameObject") { 
			// obj must be non-null because GetType is called on it. The branch compares the
			// runtime type name, so only exact GameObject instances take it.
			GameObject g = (GameObject)obj; 
			// Object.Destroy only takes effect after the current frame update. Detaching and
			// renaming first keeps the dying object from being found through its old parent's
			// children or by its former name during the rest of the frame.
			g.transform.parent = null; 
			g.name = "DestroyObject"; 
			Object.Destroy (g); 
		} 
		else 
		{ 
			Object.Destroy (obj); 
		} 
	} 
	//========================================================================= 
	// 数値化判定. 
	//========================================================================= 
	public static bool IsNumeric (string stTarget) 
	{ 
		float n; 
		// NumberStyles.Any with a null provider parses by the current culture. It accepts signs,
		// thousands and decimal separators, exponents, currency symbols, parentheses and
		// surrounding whitespace, so "1,000" counts as numeric. Null or empty input gives false.
		return float.TryParse (stTarget, System.Globalization.NumberStyles.Any, 
			null, out n); 
	} 
	//===================================================================================== 
	// 日本語を保存する際に使用する静的関数 
	// キー、データ名、データ 
	public static void SaveJapanese (string key, string text) 
	{ 
		// Text is stored as Base64 of its UTF-16 little-endian bytes, so any characters survive
		// PlayerPrefs string storage. Save writes prefs out immediately instead of waiting for
		// application exit. Null text throws from GetBytes.
		PlayerPrefs.SetString (key, System.Convert.ToBase64String (System.Text.Encoding.Unicode.GetBytes (text))); 
		PlayerPrefs.Save (); 
	} 
	//===================================================================================== 
	// 日本語を取得する際に使用する静的関数 
	// キー、データ名、参考文 
	public static string GetJapanese (string key, string def) 
	{ 
		// A missing key reads as an empty string, which decodes to no bytes and then to an empty
		// string, so def is returned. An empty saved text also returns def, and a stored value
		// that isn't valid Base64 throws FormatException.
		string text = System.Text.Encoding.Unicode.GetString (System.Convert.FromBase64String (PlayerPrefs.GetString (key))); 
		if(string.IsNullOrEmpty(text)) return def; 
		return text; 
	} 
	//===================================================================================== 
	// 当たり判定を全部消す 
	//===================================================================================== 
	public static void AllColliderOff(GameObject g) 
	{ 
		// Recurses into every descendant before switching the object's own collider, so the whole
		// subtree including g is covered. A null g does nothing.
		if( g != null ) 
		{ 
			for(int i=0; i<g.transform.childCount; i++) 
			{ 
				AllColliderOff(g.transform.GetChild(i).gameObject); 
			} 
			if(g.collider != null) 
			{ 
				g.collider.enabled = false; 
			} 
		} 
	} 
	//===================================================================================== 
	// 当たり判定を全部有効にする 
	//===================================================================================== 
	public static void AllColliderOn(GameObject g) 
	{ 
		// Mirror of AllColliderOff: every collider in the subtree is enabled, whether or not it
		// was enabled before the last switch-off.
		if( g != null ) 
		{ 
			for(int i=0; i<g.transform.childCount; i++) 
			{ 
				AllColliderOn(g.transform.GetChild(i).gameObject); 
			} 
			if(g.collider != null) 
			{ 
				g.collider.enabled = true; 
			} 
		} 
	} 
	//===================================================================================== 
	// 子供を探す 
	//===================================================================================== 
	public static GameObject GetGlobalChild(GameObject parent, string child) 
	{ 
		if(parent != null) 
		{ 
			// Depth-first search in which each child's name is compared before its own subtree is
			// searched, and the first match in that order is returned; parent itself is never
			// compared. Example: with X as a second child and another X under the first child A,
			// A's subtree is searched first, so A's X is returned.
			for(int i=0; i<parent.transform.childCount; i++) 
			{ 
				GameObject obj; 
				string name = parent.transform.GetChild(i).gameObject.name; 
				if(name == child) 
				{ 
					return parent.transform.GetChild(i).gameObject; 
				} 
				obj = GetGlobalChild(parent.transform.GetChild(i).gameObject, child); 
				if(obj != null) 
				{ 
					return obj; 
				} 
			} 
		} 
		return null; 
	}
	//===================================================================================== 
	// タグの子供を探す 
	//===================================================================================== 
	public static List<GameObject> GetGlobalTagChildren(GameObject parent, string child) 
	{ 
		// Wraps the recursive overload with a fresh list, so the result holds only this call's
		// matches. An empty list means no match or a null parent.
		List<GameObject> list = new List<GameObject>(); 
		GetGlobalTagChildren(list, parent, child); 
		return list; 
	}
	//===================================================================================== 
	// タグの子供を探す 
	//===================================================================================== 
	public static void GetGlobalTagChildren(List<GameObject> list, GameObject parent, string child) 
	{ 
		// Appends to list without clearing it, in pre-order, so a child comes before its
		// descendants. The parent's own tag is not checked. list must be non-null once parent has
		// any children.
		if(parent != null) 
		{ 
			for(int i=0; i<parent.transform.childCount; i++) 
			{ 
				GameObject gameObject = parent.transform.GetChild(i).gameObject; 
				string name = gameObject.tag; 
				if(name == child) 
				{ 
					list.Add(parent.transform.GetChild(i).gameObject); 
				} 
				GetGlobalTagChildren (list, parent.transform.GetChild(i).gameObject, child); 
			} 
		} 
	} 
	//===================================================================================== 
	// stringに文字が含まれているか 
	//===================================================================================== 
	public static bool HasString(string target, string word) 
	{ 
		// A null or empty word returns false, unlike IndexOf, which reports an empty string as
		// found at 0. IndexOf(string) compares using the current culture.
		if(string.IsNullOrEmpty (word)) return false; 
		if(string.IsNullOrEmpty (target)) return false; 
		if(target.IndexOf (word) >= 0) 
		{ 
			return true; 
		} 
		return false; 
	} 
	//===================================================================================== 
	// ドラッグカメラをセットする 
	//===================================================================================== 
	public static void SetDragCamera(GameObject g, UIDraggableCamera camera) 
	{ 
		// Only assigns to UIDragCamera components already present on descendants of g. g itself is
		// skipped and nothing is added; the overload taking a camera GameObject adds missing
		// components instead.
		if( g != null ) 
		{ 
			for(int i=0; i<g.transform.childCount; i++) 
			{ 
				SetDragCamera(g.transform.GetChild(i).gameObject, camera); 
				UIDragCamera scroll = g.transform.GetChild(i).gameObject.GetComponent<UIDragCamera>(); 
				if(scroll != null) 
				{ 
					scroll.draggableCamera = camera; 
				} 
			} 
		} 
	} 
	//===================================================================================== 
	// 画面から消す 
	//===================================================================================== 
	public static void Invisible(GameObject g) 
	{ 
		// Colliders go off first so the hidden subtree also stops taking touches; InvisibleSearch
		// then turns off what is drawn.
		AllColliderOff (g); 
		InvisibleSearch (g); 
	} 
	//===================================================================================== 
	// 探して消す 
	//===================================================================================== 
	public static void InvisibleSearch(GameObject g) 
	{ 
		if( g != null ) 
		{ 
			// On the object itself only the first widget type found in the order UISprite,
			// UISlicedSprite, UIFilledSprite, UILabel is disabled. Its renderer is left alone;
			// renderers are switched only on children.
			if(g.GetComponent<UISprite>() != null) {g.GetComponent<UISprite>().enabled = false;} 
			else if(g.GetComponent<UISlicedSprite>() != null) {g.GetComponent<UISlicedSprite>().enabled = false;} 
			else if(g.GetComponent<UIFilledSprite>() != null) {g.GetComponent<UIFilledSprite>().enabled = false;} 
			else if(g.GetComponent<UILabel>() != null) {g.GetComponent<UILabel>().enabled = false;} 
			for(int i=0; i<g.transform.childCount; i++) 
			{ 
				GameObject target = g.transform.GetChild(i).gameObject; 
				// Each child is handled twice. The recursive call treats it as a root for its own
				// widget and children, and the block below then also disables its renderer and
				// widget, so every descendant's renderer ends up off.
				InvisibleSearch (target); 
				if(target != null ) 
				{	 
					if(target.renderer != null) {target.renderer.enabled = false;} 
					if(target.GetComponent<UISprite>() != null) {target.GetComponent<UISprite>().enabled = false;} 
					else if(target.GetComponent<UISlicedSprite>() != null) {target.GetComponent<UISlicedSprite>().enabled = false;} 
					else if(target.GetComponent<UIFilledSprite>() != null) {target.GetComponent<UIFilledSprite>().enabled = false;} 
					else if(target.GetComponent<UILabel>() != null) {target.GetComponent<UILabel>().enabled = false;} 
				} 
			} 
		} 
	} 
	//===================================================================================== 
	// 画面に表示 
	//===================================================================================== 
	public static void Visible(GameObject g) 
	{ 
		// Re-enables every collider, renderer and checked widget in the subtree, not only those
		// Invisible switched off. Parts that were disabled on purpose before hiding therefore
		// become active too.
		AllColliderOn (g); 
		VisibleSearch (g); 
	} 
	//===================================================================================== 
	// 探して表示 
	//===================================================================================== 
	public static void VisibleSearch(GameObject g) 
	{ 
		if( g != null ) 
		{ 
			// Same widget order as InvisibleSearch, turning enabled back on for the object itself
			// only.
			if(g.GetComponent<UISprite>() != null) {g.GetComponent<UISprite>().enabled = true;} 
			else if(g.GetComponent<UISlicedSprite>() != null) {g.GetComponent<UISlicedSprite>().enabled = true;} 
			else if(g.GetComponent<UIFilledSprite>() != null) {g.GetComponent<UIFilledSprite>().enabled = true;} 
			else if(g.GetComponent<UILabel>() != null) {g.GetComponent<UILabel>().enabled = true;} 
			for(int i=0; i<g.transform.childCount; i++) 
			{ 
				GameObject target = g.transform.GetChild(i).gameObject; 
				// Unlike InvisibleSearch, a child's renderer and widget are enabled before
				// recursing into it.
				if(target != null ) 
				{	 
					if(target.renderer != null) {target.renderer.enabled = true;} 
					if(target.GetComponent<UISprite>() != null) {target.GetComponent<UISprite>().enabled = true;} 
					else if(target.GetComponent<UISlicedSprite>() != null) {target.GetComponent<UISlicedSprite>().enabled = true;} 
					else if(target.GetComponent<UIFilledSprite>() != null) {target.GetComponent<UIFilledSprite>().enabled = true;} 
					else if(target.GetComponent<UILabel>() != null) {target.GetComponent<UILabel>().enabled = true;} 
					VisibleSearch (target); 
				} 
			} 
		} 
	} 
	//===================================================================================== 
	// テキストの置き換え 
	/**
	* 例 
	* ReplaceText("あああああ#1ああああ#2ああ\nああ", "キウイ", "キーウィ"); 
	* あああああキウイああああキーウィああ 
	* ああ 
	*/
	//===================================================================================== 
	public static string ReplaceText(string text, params System.Object[] change) 
	{ 
		// A null argument array or empty text gives an empty string, not the input.
		if(change == null) return string.Empty; 
		if(string.IsNullOrEmpty (text)) return string.Empty; 
		// Placeholders run from the highest index down so "#10" is replaced before "#1"; in
		// ascending order "#1" would consume the start of "#10" and leave a stray "0". A null
		// argument leaves its placeholder in place, and placeholders with no matching argument
		// stay as written.
		for(int i=change.Length-1; i >= 0; i--) 
		{ 
			if(change[i] != null) 
			{ 
				text = text.Replace("#" + (i+1), change[i].ToString()); 
			} 
		} 
		return text; 
	} 
	//===================================================================================== 
	// タグの宣言の記号を返す 
	//===================================================================================== 
	public static string[] GetTagString( string text ) 
	{ 
		// Uses GET_TAG_STRING as the tag name.
		return GetTagString( text, GET_TAG_STRING ); 
	} 
	//===================================================================================== 
	// タグの宣言の記号を返す 
	//===================================================================================== 
	public static string[] GetTagString( string text, string tag ) 
	{ 
		// Null or empty text or tag returns null, while text with no matching element returns an
		// empty array.
		if(string.IsNullOrEmpty(text)) return null; 
		if(string.IsNullOrEmpty(tag)) return null; 
		// The lazy (.*?) ends each match at the nearest closing tag, and Singleline lets content
		// span line breaks. The tag name goes into the pattern as is, so its characters are read
		// as regex syntax.
		Regex reg = new Regex(StringUnion("<", tag, ">(.*?)</", tag, ">"), RegexOptions.Singleline); 
		MatchCollection mc = reg.Matches (text); 
		List<string> textList = new List<string>(); 
		// Matches were taken from the original text, so editing text inside the loop does not
		// change which elements are visited.
		foreach (Match m in mc) 
		{ 
			textList.Add(m.Groups [1].Value); 
			// The first occurrence of the whole element is removed. If an identical element still
			// remains, the remaining text is searched again, its results are appended and the loop
			// stops. Example: "<tag>a</tag><tag>a</tag>" adds "a", removal leaves "<tag>a</tag>",
			// and the recursion returns ["a"], giving ["a","a"].
			text = StringReplace(text, StringUnion("<",  tag, ">", textList[textList.Count-1], "</",  tag, ">"), string.Empty, 1); 
			if(HasString(text, StringUnion("<",  tag, ">", textList[textList.Count-1], "</",  tag, ">")) && !string.IsNullOrEmpty (text)) 
			{ 
				string[] strArray = GetTagString(text, tag); 
				if(textList != null && textList.Count > 0 && strArray != null && strArray.Length > 0) 
				{ 
					for(int i = 0; i != strArray.Length; i++) 
					{ 
						textList.Add(strArray[i]); 
					} 
					break; 
				} 
			} 
			 
		} 
		return textList.ToArray (); 
	} 
	//===================================================================================== 
	// タグの宣言の記号を返す 
	//===================================================================================== 
	public static string[] GetTagStringHas( string text, string tag ) 
	{ 
		if(string.IsNullOrEmpty(text)) return null; 
		if(string.IsNullOrEmpty(tag)) return null; 
		Regex reg = new Regex(StringUnion("<", tag, ">(.*?)</", tag, ">"), RegexOptions.Singleline); 
		MatchCollection mc = reg.Matches (text); 
		List<string> textList = new List<string>(); 
		foreach (Match m in mc) 
		{ 
			// Same walk as GetTagString, but each entry keeps its opening and closing tags, so
			// "x<b>y</b>" with tag "b" gives ["<b>y</b>"]. That stored string is also what gets
			// removed and searched for below.
			textList.Add(StringUnion("<",  tag, ">",m.Groups [1].Value, "</",  tag, ">")); 
			text = StringReplace(text, textList[textList.Count-1], string.Empty, 1); 
			if(HasString(text, textList[textList.Count-1]) && !string.IsNullOrEmpty (text)) 
			{ 
				string[] strArray = GetTagStringHas(text, tag); 
				if(textList != null && textList.Count > 0 && strArray != null && strArray.Length > 0) 
				{ 
					for(int i = 0; i != strArray.Length; i++) 
					{ 
						textList.Add(strArray[i]); 
					} 
					break; 
				} 
			} 
			 
		} 
		return textList.ToArray (); 
	} 
	//===================================================================================== 
	// Shift_JISからUnicodeに変換する 
	//===================================================================================== 
	public static string EncodeShiftJisToUnicode8(byte[] bytes){ 
		// Decodes Shift_JIS bytes into a .NET string. GetEncoding throws when the runtime has no
		// Shift_JIS support, and null bytes throw as well.
		return System.Text.Encoding.GetEncoding("Shift_JIS").GetString(bytes); 
	} 
	//===================================================================================== 
	// GameObjectの縦の長さを求める 
	//===================================================================================== 
	public static Vector2 GetObjectVerticalSize( GameObject gameObject ) 
	{ 
		// Measures descendants only; gameObject's own components are not counted. A null object
		// gives zero.
		List<GameObject> children = GetAllChildren (gameObject); 
		if(children == null) return Vector2.zero; 
		Vector2 size = Vector2.zero; 
		Rect r = new Rect(0, 0, 0, 0); 
		// Each descendant adds the height of its first positive-size rect, tried in the order
		// texture, label, sprite, sliced sprite, box collider; the width is the largest such
		// width. Positions are ignored, so this is a stacked height. Example: children 2×3 and 5×1
		// give (5, 4).
		for(int i = 0; i != children.Count; i++) 
		{ 
			if(children[i] != null) 
			{ 
				r = GetTextureObjectRect(children[i].gameObject); 
				if(r.height > 0 && r.width > 0) 
				{ 
					size = new Vector2(size.x, size.y + r.height); 
					if(size.x < r.width) 
						size = new Vector2(r.width, size.y); 
					continue; 
				} 
				r = GetUILabelObjectRect(children[i].gameObject); 
				if(r.height > 0 && r.width > 0) 
				{ 
					size = new Vector2(size.x, size.y + r.height); 
					if(size.x < r.width) 
						size = new Vector2(r.width, size.y); 
					continue; 
				} 
				r = GetUISpriteObjectRect(children[i].gameObject); 
				if(r.height > 0 && r.width > 0) 
				{ 
					size = new Vector2(size.x, size.y + r.height); 
					if(size.x < r.width) 
						size = new Vector2(r.width, size.y); 
					continue; 
				} 
				r = GetUISlicedSpriteObjectRect(children[i].gameObject); 
				if(r.height > 0 && r.width > 0) 
				{ 
					size = new Vector2(size.x, size.y + r.height); 
					if(size.x < r.width) 
						size = new Vector2(r.width, size.y); 
					continue; 
				} 
				r = GetBoxColliderObjectRect(children[i].gameObject); 
				if(r.height > 0 && r.width > 0) 
				{ 
					size = new Vector2(size.x, size.y + r.height); 
					if(size.x < r.width) 
						size = new Vector2(r.width, size.y); 
					continue; 
				} 
			} 
		} 
		return size; 
	} 
	//===================================================================================== 
	// GameObjectの位置を求める 
	//===================================================================================== 
	public static Rect GetObjectRect( GameObject gameObject ) 
	{ 
		// Unlike GetObjectVerticalSize, the object itself is appended and measured too, and the
		// box collider is tried second.
		List<GameObject> children = GetAllChildren (gameObject); 
		if(children == null) return new Rect(0, 0, 0, 0); 
		children.Add(gameObject); 
		Rect r = new Rect(0, 0, 0, 0); 
		Rect l = new Rect(0, 0, 0, 0); 
		bool first = true; 
		// Each object's first positive rect (texture, box collider, label, sprite, sliced sprite)
		// is merged into l. The first one found seeds l, so the zero rect at (0,0) never enters
		// the union. If nothing is measurable, the zero rect is returned.
		for(int i = 0; i != children.Count; i++) 
		{ 
			r = new Rect(0, 0, 0, 0); 
			if(children[i] != null) 
			{ 
				r = GetTextureObjectRect(children[i].gameObject); 
				if(r.width > 0 && r.height > 0) 
				{ 
					if(first) 
					{ 
						first = false; 
						l = r; 
					} 
					else 
					{ 
						l = GetObjectRectSupport(l, r); 
					} 
					continue; 
				} 
				r = GetBoxColliderObjectRect(children[i].gameObject); 
				if(r.width > 0 && r.height > 0) 
				{ 
					if(first) 
					{ 
						first = false; 
						l = r; 
					} 
					else 
					{ 
						l = GetObjectRectSupport(l, r); 
					} 
					continue; 
				} 
				r = GetUILabelObjectRect(children[i].gameObject); 
				if(r.width > 0 && r.height > 0) 
				{ 
					if(first) 
					{ 
						first = false; 
						l = r; 
					} 
					else 
					{ 
						l = GetObjectRectSupport(l, r); 
					} 
					continue; 
				} 
				r = GetUISpriteObjectRect(children[i].gameObject); 
				if(r.width > 0 && r.height > 0) 
				{ 
					if(first) 
					{ 
						first = false; 
						l = r; 
					} 
					else 
					{ 
						l = GetObjectRectSupport(l, r); 
					} 
					continue; 
				} 
				r = GetUISlicedSpriteObjectRect(children[i].gameObject); 
				if(r.width > 0 && r.height > 0) 
				{ 
					if(first) 
					{ 
						first = false; 
						l = r; 
					} 
					else 
					{ 
						l = GetObjectRectSupport(l, r); 
					} 
					continue; 
				} 
			} 
		} 
		return l; 
	} 
	//===================================================================================== 
	// GameObjectの位置を大きいものに差し替える 
	//===================================================================================== 
	public static Rect GetObjectRectSupport(Rect originalRect, Rect newRect) 
	{ 
		// Rects here hold the top edge in y and grow downward, so the bottom is y minus height.
		float top = originalRect.y; 
		float bottom = originalRect.y - originalRect.height; 
		float left = originalRect.x; 
		float right = originalRect.x + originalRect.width; 
 
		float topNew = newRect.y; 
		float bottomNew = newRect.y - newRect.height; 
		float leftNew = newRect.x; 
		float rightNew = newRect.x + newRect.width; 
 
		if(leftNew < left) left = leftNew; 
		if(right < rightNew) right = rightNew; 
		if(topNew > top) top = topNew; 
		if(bottomNew < bottom) bottom = bottomNew; 
		// Returns the bounding box of both rects. Example: (0,10,4,5) spans x 0..4 and y 5..10,
		// and (2,12,6,3) spans x 2..8 and y 9..12, so the union is (0,12,8,7).
		return new Rect(left, top, right - left, top - bottom); 
	} 
	//===================================================================================== 
	// 一番下の部分を求める 
	//===================================================================================== 
	public static float GetObjectBottomPosition( GameObject gameObject ) 
	{ 
		// Returns the lowest bottom edge (y minus height) among descendants only, or 0 when none
		// has a measurable height.
		List<GameObject> children = GetAllChildren (gameObject); 
		if(children == null) return 0; 
		float pos = 0; 
		bool first = true; 
		Rect shape = new Rect(0, 0, 0, 0); 
		// Unlike the other measuring loops, every component type is checked with no early
		// continue, and only height must be positive. One object can therefore contribute several
		// bottoms, and the minimum wins. Example: bottoms 3 and -2 give -2.
		for(int i = 0; i != children.Count; i++) 
		{ 
			if(children[i] != null) 
			{ 
				shape = GetTextureObjectRect(children[i].gameObject); 
				if(shape.height > 0) 
				{ 
					if(pos > shape.y - shape.height || first) 
					{ 
						pos = shape.y - shape.height; 
						first = false; 
					} 
				} 
				shape = GetBoxColliderObjectRect(children[i].gameObject); 
				if(shape.height > 0) 
				{ 
					if(pos > shape.y - shape.height || first) 
					{ 
						pos = shape.y - shape.height; 
						first = false; 
					} 
				} 
				shape = GetUILabelObjectRect(children[i].gameObject); 
				if(shape.height > 0) 
				{ 
					if(pos > shape.y - shape.height || first) 
					{ 
						pos = shape.y - shape.height; 
						first = false; 
					} 
				} 
				shape = GetUISpriteObjectRect(children[i].gameObject); 
				if(shape.height > 0) 
				{ 
					if(pos > shape.y - shape.height || first) 
					{ 
						pos = shape.y - shape.height; 
						first = false; 
					} 
				} 
				shape = GetUISlicedSpriteObjectRect(children[i].gameObject); 
				if(shape.height > 0) 
				{ 
					if(pos > shape.y - shape.height || first) 
					{ 
						pos = shape.y - shape.height; 
						first = false; 
					} 
				} 
			} 
		} 
		return pos; 
	} 
	//===================================================================================== 
	// GameObjectの子供を求める 
	//===================================================================================== 
	public static List<GameObject> GetAllChildren( GameObject gameObject ) 
	{ 
		// Null input gives null, which the measuring methods treat as their empty result.
		// Otherwise every descendant is listed, never the object itself.
		if(gameObject == null) return null; 
		List<GameObject> list = new List<GameObject>(); 
		GetAllChildrenRoop (gameObject, list); 
		return list; 
	} 
	//===================================================================================== 
	// GameObjectの子供を求める 
	//===================================================================================== 
	public static void GetAllChildrenRoop( GameObject gameObject, List<GameObject> children ) 
	{ 
		if(children == null) return; 
		if(gameObject == null) return; 
		for(int i = 0; i != gameObject.transform.childCount; i++) 
		{ 
			Transform trans = gameObject.transform.GetChild(i); 
			if(trans != null) 
			{ 
				// Recursing before Add puts a child's descendants ahead of the child, so deeper
				// objects come first: root→A→B lists B, then A.
				GetAllChildrenRoop(trans.gameObject, children); 
				children.Add(trans.gameObject); 
			} 
		} 
	} 
	//===================================================================================== 
	// テクスチャの位置と大きさを求める 
	//===================================================================================== 
	public static Rect GetTextureObjectRect( GameObject gameObject ) 
	{ 
		if(gameObject == null) return new Rect(0, 0, 0, 0); 
		// Needs a renderer whose material has a main texture. Anything else gives the zero rect,
		// which callers treat as unmeasurable.
		if(gameObject.renderer == null) return new Rect(0, 0, 0, 0); 
		if(gameObject.renderer.material == null) return new Rect(0, 0, 0, 0); 
		if(gameObject.renderer.material.mainTexture == null) return new Rect(0, 0, 0, 0); 
		Vector3 scale = GetTextureObjectScale (gameObject); 
		// Takes the transform position as the centre and the world scale as the size. Example:
		// position (2,3) and scale (4,2) give (0,4,4,2), with left edge 0 and top edge 4.
		return new Rect(gameObject.transform.position.x - scale.x * 0.5f, gameObject.transform.position.y + scale.y * 0.5f, scale.x, scale.y); 
	} 
	//===================================================================================== 
	// テクスチャのサイズを求める 
	//===================================================================================== 
	public static Vector3 GetTextureObjectScale( GameObject gameObject ) 
	{ 
		if(gameObject == null) return Vector3.zero; 
		if(gameObject.renderer == null) return Vector3.zero; 
		if(gameObject.renderer.material == null) return Vector3.zero; 
		if(gameObject.renderer.material.mainTexture == null) return Vector3.zero; 
		// The world scale is used directly as the size; rotation is not considered.
		return NewVector3(gameObject.transform.lossyScale); 
	} 
	//===================================================================================== 
	// BoxColliderの位置と大きさを求める 
	//===================================================================================== 
	public static Rect GetBoxColliderObjectRect( GameObject gameObject ) 
	{ 
		if(gameObject == null) return new Rect(0, 0, 0, 0); 
		BoxCollider collider = gameObject.GetComponent<BoxCollider>(); 
		if(collider == null) return new Rect(0, 0, 0, 0); 
		Vector3 scale = GetBoxColliderObjectScale (gameObject); 
		// Same centre-based rect as the texture helper, but sized from the collider's world bounds
		// while positioned from the transform.
		return new Rect(gameObject.transform.position.x - scale.x * 0.5f, gameObject.transform.position.y + scale.y * 0.5f, scale.x, scale.y); 
	} 
	//===================================================================================== 
	// BoxColliderのサイズを求める 
	//===================================================================================== 
	public static Vector3 GetBoxColliderObjectScale( GameObject gameObject ) 
	{ 
		if(gameObject == null) return Vector3.zero; 
		BoxCollider collider = gameObject.GetComponent<BoxCollider>(); 
		if(collider == null) return Vector3.zero; 
		// bounds is the axis-aligned world box, so its size already includes scale and rotation.
		return NewVector3(collider.bounds.size); 
	} 
	//===================================================================================== 
	// UILabelの位置と大きさを求める 
	//===================================================================================== 
	public static Rect GetUILabelObjectRect( GameObject gameObject ) 
	{ 
		if(gameObject == null) return new Rect(0,0,0,0); 
		UILabel label = gameObject.GetComponent<UILabel> (); 
		if(label == null) return new Rect(0,0,0,0); 
		Vector3 scale = GetUILabelObjectScale (gameObject); 
		Vector3 pos = NewVector3 (gameObject.transform.position); 
		Vector2 scaleHalf = new Vector2 (scale.x, scale.y) * 0.5f; 
		Vector2 posSupport = Vector2.zero; 
		// Converts the pivot point at the transform position into the rect's top-left corner.
		// Example: with size (4,2) and position (10,5), Center gives (8,6,4,2), TopLeft keeps
		// (10,5) and BottomRight gives (6,7). A pivot not listed leaves the corner at (0,0).
		switch (label.pivot) 
		{ 
		case UIWidget.Pivot.TopLeft: 
			posSupport = new Vector2 (pos.x, pos.y); 
			break; 
		case UIWidget.Pivot.Top: 
			posSupport = new Vector2 (pos.x - scaleHalf.x , pos.y); 
			break; 
		case UIWidget.Pivot.TopRight: 
			posSupport = new Vector2 (pos.x - scaleHalf.x * 2, pos.y); 
			break; 
		case UIWidget.Pivot.Left: 
			posSupport = new Vector2 (pos.x, pos.y + scaleHalf.y); 
			break; 
		case UIWidget.Pivot.Center: 
			posSupport = new Vector2 (pos.x - scaleHalf.x, pos.y + scaleHalf.y); 
			break; 
		case UIWidget.Pivot.Right: 
			posSupport = new Vector2 (pos.x - scaleHalf.x * 2, pos.y + scaleHalf.y); 
			break; 
		case UIWidget.Pivot.BottomLeft: 
			posSupport = new Vector2 (pos.x, pos.y + scaleHalf.y * 2); 
			break; 
		case UIWidget.Pivot.Bottom: 
			posSupport = new Vector2 (pos.x - scaleHalf.x, pos.y + scaleHalf.y * 2); 
			break; 
		case UIWidget.Pivot.BottomRight: 
			posSupport = new Vector2 (pos.x - scaleHalf.x * 2, pos.y + scaleHalf.y * 2); 
			break; 
		} 
		return new Rect(posSupport.x, posSupport.y, scale.x, scale.y); 
	} 
	//===================================================================================== 
	// UILabelのサイズを求める 
	//===================================================================================== 
	public static Vector3 GetUILabelObjectScale( GameObject gameObject ) 
	{ 
		if(gameObject == null) return Vector3.zero; 
		UILabel label = gameObject.GetComponent<UILabel> (); 
		if(label == null) return Vector3.zero; 
		// Label size is relativeSize multiplied by the world scale on x and y; z is the plain
		// world z scale.
		return new Vector3 (gameObject.transform.lossyScale.x * label.relativeSize.x, gameObject.transform.lossyScale.y * label.relativeSize.y, gameObject.transform.lossyScale.z); 
	} 
	//===================================================================================== 
	// UILabelのローカルサイズを求める 
	//===================================================================================== 
	public static Vector3 GetUILabelObjectLocalScale( GameObject gameObject ) 
	{ 
		if(gameObject == null) return Vector3.zero; 
		UILabel label = gameObject.GetComponent<UILabel> (); 
		if(label == null) return Vector3.zero; 
		// Same as GetUILabelObjectScale but uses localScale, so the result is in the parent's
		// space.
		return new Vector3 (gameObject.transform.localScale.x * label.relativeSize.x, gameObject.transform.localScale.y * label.relativeSize.y, gameObject.transform.localScale.z); 
	} 
	//===================================================================================== 
	// UISpriteの位置と大きさを求める 
	//===================================================================================== 
	public static Rect GetUISpriteObjectRect( GameObject gameObject ) 
	{ 
		if(gameObject == null) return new Rect(0, 0, 0, 0); 
		UISprite sprite = gameObject.GetComponent<UISprite> (); 
		if(sprite == null) return new Rect(0, 0, 0, 0); 
		Vector3 scale = GetUISpriteObjectScale (gameObject); 
		// Centre-based rect sized by the sprite object's world scale.
		return new Rect(gameObject.transform.position.x - scale.x * 0.5f, gameObject.transform.position.y + scale.y * 0.5f, scale.x, scale.y); 
	} 
	//===================================================================================== 
	// UISpriteのサイズを求める 
	//===================================================================================== 
	public static Vector3 GetUISpriteObjectScale( GameObject gameObject ) 
	{ 
		if(gameObject == null) return Vector3.zero; 
		UISprite sprite = gameObject.GetComponent<UISprite> (); 
		if(sprite == null) return Vector3.zero; 
		return NewVector3(gameObject.transform.lossyScale); 
	} 
	//===================================================================================== 
	// UISlicedSpriteの位置と大きさを求める 
	//===================================================================================== 
	public static Rect GetUISlicedSpriteObjectRect( GameObject gameObject ) 
	{ 
		if(gameObject == null) return new Rect(0, 0, 0, 0); 
		// A UISlicedSprite is held through a UISprite variable, which compiles only because
		// UISlicedSprite derives from UISprite.
		UISprite sprite = gameObject.GetComponent<UISlicedSprite> (); 
		if(sprite == null) return new Rect(0, 0, 0, 0); 
		Vector3 scale = GetUISlicedSpriteObjectScale (gameObject); 
		return new Rect(gameObject.transform.position.x - scale.x * 0.5f, gameObject.transform.position.y + scale.y * 0.5f, scale.x, scale.y); 
	} 
	//===================================================================================== 
	// UISlicedSpriteのサイズを求める 
	//===================================================================================== 
	public static Vector3 GetUISlicedSpriteObjectScale( GameObject gameObject ) 
	{ 
		if(gameObject == null) return Vector3.zero; 
		UISlicedSprite sprite = gameObject.GetComponent<UISlicedSprite> (); 
		if(sprite == null) return Vector3.zero; 
		return NewVector3(gameObject.transform.lossyScale); 
	} 
	//===================================================================================== 
	// 空文字の置き換え(System.String.Replace()では、空文字を置換できない不具合の回避策 
	// 最初の宣言時に空文字を返してしまうため 
	//===================================================================================== 
	public static string StringReplace(string input, string oldValue, string newValue, int count, CompareInfo compInfo, CompareOptions compOptions) 
	{ 
		// Empty input, a null or empty oldValue, or a count of 0 returns input unchanged. A
		// negative count never equals pos, so every occurrence is replaced.
		if(input == null || input.Length == 0 || oldValue == null || oldValue.Length == 0 || count == 0) 
			return input; 
		if(compInfo == null) 
		{ 
			// A null compInfo falls back to invariant ordinal matching and overrides whatever
			// compOptions was passed.
			compInfo = System.Globalization.CultureInfo.InvariantCulture.CompareInfo; 
			compOptions = CompareOptions.Ordinal; 
		} 
		int input_len = input.Length, oldValue_len = oldValue.Length; 
		StringBuilder result = new StringBuilder(input_len); 
		int startIndex = 0, index = -1, pos = 0; 
		do { 
			// Each search starts after the previous match, so inserted text is never rescanned:
			// replacing "a" with "aa" in "aa" gives "aaaa".
			index = compInfo.IndexOf(input, oldValue, startIndex, compOptions); 
			if(index < 0) { 
				// Can not find 
				result.Append(input.Substring(startIndex)); 
				break; 
			} 
			else { 
				// Match found, start to replace 
				result.Append(input.Substring(startIndex, index - startIndex)); 
				result.Append(newValue); 
				startIndex = index + oldValue_len; 
				// Example: ("a-b-c", "-", "+", 1) replaces the first dash and then appends the
				// untouched rest, giving "a+b-c".
				if (++pos == count) { 
					// requested count met 
					result.Append(input.Substring(startIndex)); 
					break; 
				} 
			} 
		} while (startIndex < input_len); 
		// When the last match ends exactly at the end of input, the loop exits with nothing left
		// to append.
		return result.ToString(); 
	} 
	//===================================================================================== 
	// 空文字の置き換え(System.String.Replace()では、空文字を置換できない不具合の回避策 
	// 最初の宣言時に空文字を返してしまうため 
	//===================================================================================== 
	public static string StringReplace(string input, string oldValue, string newValue, int count, bool ignoreCase) 
	{ 
		// ignoreCase selects OrdinalIgnoreCase; otherwise matching is exact and ordinal.
		if(ignoreCase) 
		{ 
			return StringReplace(input, oldValue, newValue, count, System.Globalization.CultureInfo.InvariantCulture.CompareInfo, CompareOptions.OrdinalIgnoreCase); 
		} 
		else 
		{ 
			return StringReplace(input, oldValue, newValue, count, System.Globalization.CultureInfo.InvariantCulture.CompareInfo, CompareOptions.Ordinal); 
		} 
	} 
	//===================================================================================== 
	// 空文字の置き換え(System.String.Replace()では、空文字を置換できない不具合の回避策 
	// 最初の宣言時に空文字を返してしまうため 
	//===================================================================================== 
	public static string StringReplace(string input, string oldValue, string newValue, int count) 
	{ 
		// Case-sensitive ordinal replacement of up to count occurrences. GetTagString passes 1 so
		// that only one element is removed.
		return StringReplace(input, oldValue, newValue, count, System.Globalization.CultureInfo.InvariantCulture.CompareInfo, CompareOptions.Ordinal); 
	} 
	//===================================================================================== 
	// GameObjectのソートを上寄せにして並べる 
	//===================================================================================== 
	public static void SortOgjectPivotTop(GameObject pivot, List<GameObject> list) 
	{ 
		if(pivot == null) return; 
		if(list == null) return; 
		if(list.Count <= 0) return; 
		Rect r = new Rect (0, 0, 0, 0); 
		// Stacking starts at the pivot's top edge, which is its centre y plus half its world y
		// scale.
		float beforePosition = pivot.transform.position.y + pivot.transform.lossyScale.y * 0.5f; 
		// List order is the stacking order. Each item's centre goes half its height below the
		// running edge, which then drops by the item's full height. Example: pivot top 5 and
		// heights 2 and 4 put centres at 4 and 1 and leave the edge at -1. Items with nothing
		// measurable, and the pivot itself, stay where they are; x and z are kept.
		for(int i = 0; i != list.Count; i++) 
		{ 
			if(list[i] != null && pivot != list[i]) 
			{ 
				r = GetTextureObjectRect(list[i].gameObject); 
				if(r.height > 0 && r.width > 0) 
				{ 
					list[i].transform.position = new Vector3(list[i].transform.position.x, beforePosition - r.height * 0.5f, list[i].transform.position.z); 
					beforePosition -= r.height; 
					continue; 
				} 
				r = GetUILabelObjectRect(list[i].gameObject); 
				if(r.height > 0 && r.width > 0) 
				{ 
					list[i].transform.position = new Vector3(list[i].transform.position.x, beforePosition - r.height * 0.5f, list[i].transform.position.z); 
					beforePosition -= r.height; 
					continue; 
				} 
				r = GetUISpriteObjectRect(list[i].gameObject); 
				if(r.height > 0 && r.width > 0) 
				{ 
					list[i].transform.position = new Vector3(list[i].transform.position.x, beforePosition - r.height * 0.5f, list[i].transform.position.z); 
					beforePosition -= r.height; 
					continue; 
				} 
				r = GetUISlicedSpriteObjectRect(list[i].gameObject); 
				if(r.height > 0 && r.width > 0) 
				{ 
					list[i].transform.position = new Vector3(list[i].transform.position.x, beforePosition - r.height * 0.5f, list[i].transform.position.z); 
					beforePosition -= r.height; 
					continue; 
				} 
				r = GetBoxColliderObjectRect(list[i].gameObject); 
				if(r.height > 0 && r.width > 0) 
				{ 
					list[i].transform.position = new Vector3(list[i].transform.position.x, beforePosition - r.height * 0.5f, list[i].transform.position.z); 
					beforePosition -= r.height; 
					continue; 
				} 
			} 
		} 
	} 
	//===================================================================================== 
	// ドラックカメラをセットする 
	//===================================================================================== 
	public static void SetDragCamera(GameObject parent, GameObject camera) 
	{ 
		// A null camera does nothing.
		if(camera != null) 
		{ 
			UIDraggableCamera draggableCamera = null; 
			// Climbs from camera toward the root, checking only the direct children at each level
			// for a UIDraggableCamera. The first one found is used; if none is found, parent is
			// left untouched.
			while(camera != null) 
			{ 
				for(int i = 0; i != camera.transform.childCount; i++) 
				{ 
					Transform trans = camera.transform.GetChild(i); 
					if(trans != null) 
					{ 
						draggableCamera = trans.GetComponent<UIDraggableCamera>(); 
						if(draggableCamera != null) break; 
					} 
				} 
				if(draggableCamera != null) break; 
				camera = (camera.transform.parent != null) ? camera.transform.parent.gameObject : null; 
			} 
			if(draggableCamera == null) return; 
			SetDragCameraRoop(parent, draggableCamera); 
		} 
	} 
	//===================================================================================== 
	// ドラックカメラをセットする 
	//===================================================================================== 
	public static void SetDragCameraRoop(GameObject gameObject, UIDraggableCamera draggableCamera) 
	{ 
		if(gameObject == null) return; 
		// Visits every descendant of gameObject but not gameObject itself. Any descendant with a
		// BoxCollider and no UIDragCamera receives one, and every UIDragCamera found or added is
		// pointed at draggableCamera.
		for(int i = 0; i != gameObject.transform.childCount; i++) 
		{ 
			Transform trans = gameObject.transform.GetChild(i); 
			if(trans != null) 
			{ 
				SetDragCameraRoop(trans.gameObject, draggableCamera); 
				BoxCollider collider = trans.GetComponent<BoxCollider>(); 
				UIDragCamera dragCamera = trans.GetComponent<UIDragCamera>(); 
				if(collider != null && dragCamera == null) 
				{ 
					trans.gameObject.AddComponent<UIDragCamera>(); 
					dragCamera = trans.GetComponent<UIDragCamera>(); 
				} 
				if(dragCamera != null) 
				{ 
					dragCamera.draggableCamera = draggableCamera; 
				} 
			} 
		} 
	} 
	//===================================================================================== 
	// 縦のソート 
	//===================================================================================== 
	public static void SetVerticalSort(GameObject parent) 
	{ 
		if(parent == null) return; 
		// Needs a direct child named "Background"; without one nothing is arranged.
		Transform backTrans = parent.transform.FindChild("Background"); 
		if(backTrans == null) return; 
		// The point passed on is Background's top edge in world space.
		SetVerticalSort(parent, new Vector3(backTrans.position.x, backTrans.position.y + backTrans.lossyScale.y * 0.5f, backTrans.position.z)); 
	} 
	//===================================================================================== 
	// 縦のソート 
	//===================================================================================== 
	public static void SetVerticalSortDouble(GameObject parent) 
	{ 
		if(parent == null) return; 
		Transform backTrans = parent.transform.FindChild("Background"); 
		if(backTrans == null) return; 
		// The first pass resizes Background to the stacked height. Moving it to local y 0 and
		// running again lays the stack from the new top edge, so Background and the stack end up
		// centred on the parent's origin in y.
		SetVerticalSort(parent); 
		backTrans.localPosition = new Vector3(backTrans.localPosition.x, 0, backTrans.localPosition.z); 
		SetVerticalSort(parent); 
	} 
	//===================================================================================== 
	// 縦のソート 
	//===================================================================================== 
	public static void SetVerticalSort(GameObject parent, Vector3 pivot) 
	{ 
		if(parent == null) return; 
		// Every direct child except Background is arranged. Background must exist once any other
		// child does, because its transform is used below.
		Transform back = parent.transform.FindChild("Background"); 
		List<Transform> children = new List<Transform>(); 
		for(int i = 0; i != parent.transform.childCount; i++) 
		{ 
			Transform child = parent.transform.GetChild(i); 
			if(child != null && child != back) 
			{ 
				children.Add(child); 
			} 
		} 
		if(children == null || children.Count <= 0) return; 
		// サイズが大きさが正しいか. 
		List<Vector2> sizeList = new List<Vector2>(); 
		Rect rect = new Rect(0, 0, 0, 0); 
		for(int i = 0; i != children.Count; i++) 
		{ 
			if(children[i] != null) 
			{ 
				// Each child's size is the union rect of itself and its descendants from
				// GetObjectRect. Index i in sizeList stays paired with index i in children.
				rect = GetObjectRect(children[i].gameObject); 
				sizeList.Add(new Vector2(rect.width ,rect.height)); 
				rect = new Rect(0, 0, 0, 0); 
			} 
		} 
		// 並びを直す. 
		for(int i = 0; i != children.Count; i++) 
		{ 
			// Bubble sort by world y, highest first, with sizes swapped in step. Swaps happen only
			// on a strict comparison, so ties keep their hierarchy order.
			for(int j = 0; j < children.Count-1; j++) 
			{ 
				if(children[j].transform.position.y < children[j+1].transform.position.y) 
				{ 
					Vector2 size = sizeList[j]; 
					sizeList[j] = sizeList[j+1]; 
					sizeList[j+1] = size; 
					Transform obj = children[j]; 
					children[j] = children[j+1]; 
					children[j+1] = obj; 
				} 
			} 
		} 
		// 背景を配置. 
		bool first = true; 
		float height = 0; 
		int partitionCount = 0; 
		// The top edge is read before any change, so Background's top stays fixed while its height
		// changes.
		float topPosition = back.position.y + back.lossyScale.y * 0.5f; 
		Transform backParent = back.parent; 
		// Detaching makes Background's localScale equal its world scale, so adding children's
		// world heights to it gives a world height. The original parent is restored at the end.
		back.parent = null; 
		back.localScale = new Vector3(back.localScale.x, 0, back.localScale.z); 
		for(int i = 0; i != children.Count; i++) 
		{ 
			if(children[i] != null) 
			{ 
				if(first) 
				{ 
					first = false; 
					height = topPosition; 
				} 
				// Example: with top 10 and heights 2 and 4, centres go to 9 and 6 and Background's
				// y scale grows to 6.
				back.localScale = new Vector3(back.localScale.x, back.localScale.y + sizeList[i].y, back.localScale.z); 
				height -= sizeList[i].y * 0.5f; 
				children[i].position = new Vector3(children[i].position.x, height, children[i].position.z); 
				height -= sizeList[i].y * 0.5f; 
				// パーティションを変える 
				if(HasString(children[i].name, "Partition") || HasString(children[i].name, "partition")) 
				{ 
					// Matching children are renumbered Partition_1, Partition_2 and so on in their
					// new top-to-bottom order.
					children[i].name = "Partition_" + (++partitionCount); 
				} 
			} 
		} 
		// Recentres Background so its top edge is back at topPosition: with height 6 and top 10,
		// its centre goes to 7.
		back.position = new Vector3(back.position.x, topPosition - back.lossyScale.y * 0.5f, back.position.z); 
		// Reattaching keeps the world placement just set.
		back.parent = backParent; 
	} 
	//===================================================================================== 
	// 横のソート 
	//===================================================================================== 
	public static void SetHorizontalSortDouble(GameObject parent) 
	{ 
		if(parent == null) return; 
		Transform backTrans = parent.transform.FindChild("Background"); 
		if(backTrans == null) return; 
		SetHorizontalSort(parent); 
		// Same two-pass scheme as SetVerticalSortDouble, centring along x instead.
		backTrans.localPosition = new Vector3(0, backTrans.localPosition.y, backTrans.localPosition.z); 
		SetHorizontalSort(parent); 
	} 
	//===================================================================================== 
	// 横のソート 
	//===================================================================================== 
	public static void SetHorizontalSort(GameObject parent) 
	{ 
		if(parent == null) return; 
		Transform backTrans = parent.transform.FindChild("Background"); 
		if(backTrans == null) return; 
		// The point passed on is Background's right edge.
		SetHorizontalSort(parent, new Vector3(backTrans.position.x + backTrans.lossyScale.x * 0.5f, backTrans.position.y, backTrans.position.z)); 
	} 
	//===================================================================================== 
	// 横のソート 
	//===================================================================================== 
	public static void SetHorizontalSort(GameObject parent, Vector3 pivot) 
	{ 
		if(parent == null) return; 
		Transform back = parent.transform.FindChild("Background"); 
		List<Transform> children = new List<Transform>(); 
		for(int i = 0; i != parent.transform.childCount; i++) 
		{ 
			Transform child = parent.transform.GetChild(i); 
			if(child != null && child != back) 
			{ 
				children.Add(child); 
			} 
		} 
		if(children == null || children.Count <= 0) return; 
		// サイズが大きさが正しいか. 
		List<Vector2> sizeList = new List<Vector2>(); 
		Rect rect = new Rect(0, 0, 0, 0); 
		for(int i = 0; i != children.Count; i++) 
		{ 
			if(children[i] != null) 
			{ 
				rect = GetObjectRect(children[i].gameObject); 
				sizeList.Add(new Vector2(rect.width ,rect.height)); 
				rect = new Rect(0, 0, 0, 0); 
			} 
		} 
		// 並びを直す. 
		for(int i = 0; i != children.Count; i++) 
		{ 
			for(int j = 0; j < children.Count-1; j++) 
			{ 
				// Sorted by world x, rightmost first, so children are laid out from right to left.
				if(children[j] != null && children[j+1] != null) 
				{ 
					if(children[j].transform.position.x < children[j+1].transform.position.x) 
					{ 
						Vector2 size = sizeList[j]; 
						sizeList[j] = sizeList[j+1]; 
						sizeList[j+1] = size; 
						Transform obj = children[j]; 
						children[j] = children[j+1]; 
						children[j+1] = obj; 
					} 
				} 
			} 
		} 
		// 背景を配置. 
		bool first = true; 
		float width = 0; 
		float maxHeight = 0; 
		int partitionCount = 0; 
		float sidePosition = back.position.x + back.lossyScale.x * 0.5f; 
		Transform backParent = back.parent; 
		back.parent = null; 
		// Both width and height start at zero; width becomes the sum of child widths and height
		// the height of the tallest child.
		back.localScale = new Vector3(0, 0, back.localScale.z); 
		for(int i = 0; i != children.Count; i++) 
		{ 
			if(children[i] != null) 
			{ 
				if(first) 
				{ 
					first = false; 
					width = sidePosition; 
				} 
				// 背景の高さを更新 
				if(maxHeight < sizeList[i].y) 
				{ 
					maxHeight = sizeList[i].y; 
				} 
				back.localScale = new Vector3(back.localScale.x + sizeList[i].x, maxHeight, back.localScale.z); 
				// Example: with right edge 10 and widths 2 and 4, centres go to x 9 and 6, and
				// Background ends 6 wide, centred at 7.
				width -= sizeList[i].x * 0.5f; 
				children[i].position = new Vector3(width, children[i].position.y, children[i].position.z); 
				width -= sizeList[i].x * 0.5f; 
				// パーティションを変える 
				if(HasString(children[i].name, "Partition") || HasString(children[i].name, "partition")) 
				{ 
					children[i].name = "Partition_" + (++partitionCount); 
				} 
			} 
		} 
		// Only x is recentred. Background keeps its y position, so its new height spreads around
		// its existing centre.
		back.position = new Vector3(sidePosition - back.lossyScale.x * 0.5f, back.position.y, back.position.z); 
		back.parent = backParent; 
	} 
	//===================================================================================== 
	// テクスチャを作成する時の函数 
	//===================================================================================== 
	public static Material CreateTextureMaterial() 
	{ 
		// The shader is looked up by name at runtime, so it has to be included in the build for
		// Find to succeed.
		return new Material(Shader.Find("Custom/UnlitAlpha")); 
	} 
	//===================================================================================== 
	// テクスチャを作成する時の函数 
	//===================================================================================== 
	public static GameObject CreateTextureMaterial(string name) 
	{ 
		// With no parent, the new object stays at the scene root.
		return CreateTextureMaterial (name, null); 
	} 
	//===================================================================================== 
	// テクスチャを作成する時の函数 
	//===================================================================================== 
	public static GameObject CreateTextureMaterial(string name, GameObject parent) 
	{ 
		// Builds an object with a renderer, no mesh filter and no texture. With mainTexture null,
		// GetTextureObjectRect treats it as unmeasurable until a texture is set.
		GameObject textureObject = new GameObject(name); 
		textureObject.AddComponent<MeshRenderer>(); 
		textureObject.renderer.material = new Material(Shader.Find("Custom/UnlitAlpha")); 
		textureObject.renderer.material.mainTexture = null; 
		// Scale is set while the object has no parent. Assigning a parent afterwards keeps this
		// world scale and adjusts localScale by the parent's scale.
		textureObject.transform.localScale = Vector3.one * 0.0001f; 
		if(parent != null) 
		{ 
			textureObject.transform.parent = parent.transform; 
		} 
		return textureObject; 
	} 
	//===================================================================================== 
	// UnlitAlphaのマテリアルを返す 
	//===================================================================================== 
	public static Material GetUnlitAlpha() 
	{ 
		// Same material as CreateTextureMaterial(), with mainTexture cleared explicitly through an
		// initializer.
		return new Material(Shader.Find("Custom/UnlitAlpha")){ mainTexture = null }; 
	} 
	//===================================================================================== 
	// テキストFileファイルを読み込む 
	//===================================================================================== 
	public static string GetTextFileToString( string pass ) 
	{ 
		// pass is relative to Application.dataPath and joined with "/"; a missing file throws from
		// OpenRead.
		string text = string.Empty; 
		//フォルダのパス 
		FileInfo fil = new FileInfo( UnityEngine.Application.dataPath + "/" + pass ); 
		//テキスト読み込む 
		StreamReader sr = new StreamReader( fil.OpenRead() ); 
		//一行づつ確認 
		while( sr.Peek() != -1 ) { 
			//一行づつ読み込む 
			text += sr.ReadLine(); 
		} 
		//ファイルを閉じる 
		sr.Close(); 
		// ReadLine strips line breaks and lines are appended directly, so a file with lines "ab"
		// and "cd" returns "abcd".
		return text; 
	} 
	//===================================================================================== 
	// 文字列の中に数字があったら抜き出す 
	//=====================================================================================  
	public static int IntegerExtract(string text) 
	{ 
		// Every character from '0' to '9' is kept in order and all others are dropped, so
		// "a1b-2c3" gives 123 and signs and decimal points are lost. text must be non-null.
		string result = string.Empty; 
		foreach (char ch in text) 
		{ 
			if (0 <= ch.CompareTo('0') && ch.CompareTo('9') <= 0) 
			{ 
				result += ch; 
			} 
		} 
		// No digits gives 0. More digits than an int can hold make int.Parse throw
		// OverflowException.
		return result == string.Empty ? 0 : int.Parse (result); 
	} 
	//===================================================================================== 
	// 文字列を合体させる 
	//===================================================================================== 
	public static string StringUnion(params string[] text) 
	{ 
		// Null or empty pieces are skipped, and a null array returns null. The tag methods use
		// this to build their regex patterns and element strings.
		if(text == null) return null; 
		System.Text.StringBuilder builder = new System.Text.StringBuilder (); 
		for(int i = 0; i < text.Length; i++) 
		{ 
			if(!string.IsNullOrEmpty (text[i])) 
			{ 
				builder.Append (text[i]); 
			} 
		} 
		return builder.ToString (); 
	} 
	//===================================================================================== 
	// 配列を延長する 
	//===================================================================================== 
	public static T[] ExtendCollection<T>(int length, T[] objects) 
	{ 
		// A null array or non-positive length gives null. Array.Resize allocates a new array and
		// copies into it, truncating when length is smaller. The caller's array object stays
		// unchanged, so the returned array must be used.
		if(objects == null) return null; 
		if(length <= 0) return null; 
		System.Array.Resize<T> (ref objects, length); 
		return objects; 
	} 
	//===================================================================================== 
	// 配列に挿入する 
	//===================================================================================== 
	public static T[] InsertCollection<T>(int index, T data, T[] objects) 
	{ 
		if(objects == null) return null; 
		if(index < 0) return null; 
		// Grows the array by one, then shifts elements right from the end until index is reached.
		// Example: [a,b,c] with index 1 becomes [a,b,c,default], then [a,b,b,c], then [a,x,b,c].
		// An index equal to the old length appends; data is placed only when index is at most the
		// old length.
		objects = ExtendCollection<T> (objects.Length+1, objects); 
		if(objects.Length == 0) return null; 
		for(int i = objects.Length-1; i >= 0; i--) 
		{ 
			if(i == index) 
			{ 
				objects[i] = data; 
				break; 
			} 
			// -1だったら抜ける 
			if(i-1 < 0) break; 
			objects[i] = objects[i-1]; 
		} 
		return objects; 
	} 
	//===================================================================================== 
	// 中身を空にする 
	//===================================================================================== 
	public static List<GameObject> ListCrean(List<GameObject> list) 
	{ 
		if(list != null) 
		{ 
			// Each non-null GameObject is destroyed through Object.Destroy, which takes effect
			// after the current frame update.
			for(int i = 0; i != list.Count; i++) 
			{ 
				if(list[i] != null) 
				{ 
					Object.Destroy(list[i]); 
				} 
			} 
		} 
		// A new empty list is returned. The list passed in still holds its destroyed references,
		// so callers replace their variable with the result.
		list = new List<GameObject>(); 
		return list; 
	} 
} 
