/*
 * Fetches a link text and an icon image from one of ten randomly chosen folders, shows the icon on
 * this object's MeshRenderer, and opens the fetched link on click. Awake picks the folder, and
 * Start or OnEnable run Init, which starts both downloads once and shows defaultIcon meanwhile.
 * Each download coroutine stores its result and calls SetSuccess, which moves mode to Success only
 * when both url and icon are set. Update then applies the icon and marks Complete. An empty
 * address or failed download sets Failure and leaves the default icon in place.
 */
using UnityEngine;
using System.Collections;

namespace ObveZa.MonoBehaviour.More {
	public class IconManager : UnityEngine.MonoBehaviour {
		public const string Default = "http://apps.example";
		public enum Mode {
			Init,
			Connect,
			Success,
			Failure,
			Complete,
		}
		public string Url;
		public string Icon;

		public Texture defaultIcon;
		public string defaultUrl = Default;

		public string url;
		public Texture icon;

		public Material material;

		public Mode mode;
		public bool isInit;

		public void InitUrl() {
			// The integer form of Random.Range excludes its maximum, so n runs from 1 to 10.
			int n = Random.Range(1, 11);
			Url = "http://img.example/MORE_ZS89HW97TR/330_JewelPopDeluxe/Icon/Icon_" + n + "/url.txt";
			Icon = "http://img.example/MORE_ZS89HW97TR/330_JewelPopDeluxe/Icon/Icon_" + n + "/icon.png";
		}
		void Awake() {
			InitUrl();
		}
		void Start() {
			Init();
		}
		void OnEnable() {
			Init();
		}
		void Update() {
			// NOTE : 直接設定をするとiOSの画像設定がめんどうなので、Updateで設定しています。
			InitSetIconTexture();
		}
		void OnClick() {
			OpenMore();
		}
		void Init() {
			// isInit lets the downloads start only once, although both Start and OnEnable call
			// Init.
			if(!isInit) {
				isInit = true;
				GetMore();
				mode = Mode.Connect;
			}
			var renderer = gameObject.GetComponent<MeshRenderer>();
			// Puts defaultIcon back on each enable unless the fetched icon has already been
			// applied. In Success state, Update replaces it on the next frame.
			if(renderer != null && renderer.material != null && mode != Mode.Complete) {
				renderer.material.mainTexture = defaultIcon;
			}
		}
		void InitSetIconTexture() {
			// Runs every frame but acts only once, since it moves mode from Success to Complete.
			if(isInit && mode == Mode.Success) {
				var renderer = gameObject.GetComponent<MeshRenderer>();
				if(renderer != null && renderer.material != null) {
					renderer.material.mainTexture = icon;
				}
				mode = Mode.Complete;
			}
		}
		public void SetSuccess() {
			// Both download coroutines call this, so mode becomes Success only after the second
			// one finishes with both values present.
			if(icon != null && !string.IsNullOrEmpty(url)) {
				mode = Mode.Success;
			}
		}
		public void OpenUrl(string url) {
			if(string.IsNullOrEmpty(url)) {
				// NOTE : urlが空の時
				Debug.Log("urlが設定されていません。");
			}
			Application.OpenURL(url);
		}
		public void OpenMore() {
			// Passes the Default constant, not the defaultUrl field, as the fallback address.
			OpenMore(Default);
		}
		public void OpenMore(string url) {
			if(string.IsNullOrEmpty(url)) {
				// NOTE : urlが空の時
				Debug.Log("urlが設定されていません。");
				return ;
			}
			// Uses the fallback address until both the fetched link and the icon exist.
			if(string.IsNullOrEmpty(this.url) || icon == null) {
				Application.OpenURL(url);
				return ;
			}
			Application.OpenURL(this.url);
		}
		public void GetMore(string url, System.Action<string> SetUrl, string icon, System.Action<Texture> SetIcon) {
			GetUrl(url, SetUrl);
			GetIcon(icon, SetIcon);
		}
		public void GetMore(System.Action<string> SetUrl, System.Action<Texture> SetIcon) {
			GetMore(Url, SetUrl, Icon, SetIcon);
		}
		public void GetMore(string url, string icon) {
			GetMore(url, null, icon, null);
		}
		public void GetMore() {
			GetMore(Url, null, Icon, null);
		}
		public void GetUrl(string url, System.Action<string> SetUrl) {
			StartCoroutine(GetUrlThread(url, SetUrl));
		}
		public IEnumerator GetUrlThread(string url, System.Action<string> SetUrl) {
			if(string.IsNullOrEmpty(url)) {
				// NOTE : urlが空の時
				mode = Mode.Failure;
				Debug.Log("urlが設定されていません。");
			} else {
				// NOTE : urlが空でない時
				UnityEngine.WWW www = new UnityEngine.WWW(url);
				// Polls isDone once per frame, and the loop ends at the break after the request
				// completes.
				while(www != null) {
					if(www.isDone) {
						if(string.IsNullOrEmpty(www.error)) {
							// NOTE : urlの取得が成功した時
							this.url = www.text;
							SetSuccess();
							if(SetUrl != null) {
								SetUrl(www.text);
							}
						} else {
							// NOTE : urlの取得が失敗した時
							mode = Mode.Failure;
							Debug.Log("URLの取得に失敗しました。");
						}
						break;
					}
					yield return null;
				}
				// Disposes the request only after its text or error has been read.
				www.Dispose();
			}
		}
		public void GetIcon(string icon, System.Action<Texture> SetIcon) {
			StartCoroutine(GetIconThread(icon, SetIcon));
		}
		public IEnumerator GetIconThread(string icon, System.Action<Texture> SetIcon) {
			if(string.IsNullOrEmpty(icon)) {
				// NOTE : iconが空の時
				mode = Mode.Failure;
				Debug.Log("iconが設定されていません。");
			} else {
				// NOTE : iconが空でない時
				UnityEngine.WWW www = new UnityEngine.WWW(icon);
				while(www != null) {
					if(www.isDone) {
						if(string.IsNullOrEmpty(www.error)) {
							// NOTE : iconの取得が成功した時
							this.icon = www.texture;
							SetSuccess();
							if(SetIcon != null) {
								SetIcon(www.texture);
							}
						} else {
							// NOTE : iconの取得が失敗した時
							mode = Mode.Failure;
							Debug.Log("アイコンの取得に失敗しました。");
						}
						break;
					}
					yield return null;
				}
				www.Dispose();
			}
		}
	}
}
