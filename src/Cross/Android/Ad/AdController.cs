using UnityEngine;
using System;
using System.Collections.Generic;
using Cross.Android.Ad;

namespace Cross.Android.Ad {
	/// <summary>
	/// Ad Controller.
	/// </summary>
	public partial class AdController : AndroidButton {
		
		#region scale
		public class Scale {
		
			/// <summary>
			/// The icon.
			/// </summary>
			public static readonly Vector3 Icon = new Vector3(80, 80, 1);
			
			/// <summary>
			/// The banner.
			/// </summary>
			public static readonly Vector3 Banner = new Vector3(450, 80, 1);
			
			/// <summary>
			/// The rectangle.
			/// </summary>
			public static readonly Vector3 Rectangle = new Vector3(300, 250, 1);
			
		}
		#endregion
		
		#region enum
		public enum AdType {
			Icon,
			Banner,
			Rectangle,
			Interstitial,
			Dialog,
		}
		
		public enum Banner {
			Mediation,
		}
		
		/// <summary>
		/// Member order equals the 0-based provider index used by Load's switch and by Log, for
		/// example Nend 0, Aster 1, GameFeat 2, DirectTap 3. Keep the enum and both switches in
		/// step.
		/// </summary>
		public enum Icon {
			Nend,
			Aster,
			GameFeat,
			DirectTap,
		}
		
		public enum Interstitial {
			AdMob,
			GameFeat,
			Nend,
			ObveZa,
			AppliPromotion,
			Mediation,
		}
		
		public enum Dialog {
			AdMob,
			Nend,
		}
		
		/// <summary>
		/// SelectedCompany reports this from the runtime type of the provider object. Its order is
		/// unrelated to the per-type indexes.
		/// </summary>
		public enum Company {
			None,
			Mediation,
			AdMob,
			Nend,
			Aster,
			GameFeat,
			DirectTap,
			ObveZa,
			AppliPromotion,
		}
		#endregion
		
		#region struct
		
		/// <summary>
		/// Square.
		/// </summary>
		public struct Square {
			
			/// <summary>
			/// Screen pixels, with top and bottom measured from the top edge, as AdSquare builds
			/// them.
			/// </summary>
			public int left;
			
			public int top;
			
			public int right;
			
			public int bottom;
			
			public Square(int left, int top, int right, int bottom) {
				this.left = left;
				this.top = top;
				this.right = right;
				this.bottom = bottom;
			}
			
		}
		#endregion
		
		#region adController
		
		/// <summary>
		/// The ad setting.
		/// </summary>
		[HideInInspector]
		public AdSetting adSetting;
		
		/// <summary>
		/// The type of the _ad.
		/// </summary>
		[HideInInspector]
		public AdType adType;
		
		/// <summary>
		/// The company.
		/// </summary>
		[HideInInspector]
		public int adCompany;
		
		/// <summary>
		/// Ons the enable.
		/// </summary>
		[HideInInspector]
		public bool onEnable = true;
		
		/// <summary>
		/// Ons the disable.
		/// </summary>
		[HideInInspector]
		public bool onDisable = true;
		
		/// <summary>
		/// Ons the click.
		/// </summary>
		[HideInInspector]
		public bool onClick = true;
		
		/// <summary>
		/// The ad target.
		/// </summary>
		[HideInInspector]
		public GameObject target;
		
		/// <summary>
		/// The camera.
		/// </summary>
		[HideInInspector]
		public Camera camera;
		
		/// <summary>
		/// The load progress.
		/// </summary>
		[HideInInspector]
		public bool loadProgress = true;
		
		/// <summary>
		/// The load limit.
		/// </summary>
		[HideInInspector]
		public float loadLimit = 0.5f;
		
		/// <summary>
		/// The load time out.
		/// </summary>
		[HideInInspector]
		public float loadTimeOut = 5;
		
		/// <summary>
		/// The show progress.
		/// </summary>
		[HideInInspector]
		public bool showProgress = true;
		
		/// <summary>
		/// The show limit.
		/// </summary>
		[HideInInspector]
		public float showLimit = 0.5f;
		
		/// <summary>
		/// The show time out.
		/// </summary>
		[HideInInspector]
		public float showTimeOut = 5;
		
		/// <summary>
		/// The automatic load.
		/// </summary>
		[HideInInspector]
		public bool load = true;
		
		/// <summary>
		/// The automatic show.
		/// </summary>
		[HideInInspector]
		public bool show = true;
		
		/// <summary>
		/// The display later load.
		/// </summary>
		[HideInInspector]
		public bool showLaterLoad;
		
		/// <summary>
		/// The quit application.
		/// </summary>
		[HideInInspector]
		public bool applicationQuit;
		
		/// <summary>
		/// The open url.
		/// </summary>
		[HideInInspector]
		public bool openUrl;
		
		/// <summary>
		/// The japanese alert dialog.
		/// </summary>
		public AlertDialog alertDialogJapanese;
		
		/// <summary>
		/// The english alert dialog.
		/// </summary>
		public AlertDialog alertDialogEnglish;
		
		/// <summary>
		/// The ad android java object.
		/// </summary>
		private AdAndroidJavaObject adAndroidJavaObject;
		
		#region list
		
		/// <summary>
		/// Gets the ad controller list.
		/// </summary>
		/// <value>
		/// The ad controller list.
		/// </value>
		public static List<AdController> AdControllerList { get; private set; }
		
		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>
		/// The identifier.
		/// </value>
		public string Id { 
			get {
				
				// Empty until Load has chosen a provider. Each load that creates a new object also
				// gets a new Id.
				return adAndroidJavaObject == null ? string.Empty : adAndroidJavaObject.Id;
				
			}
		}
		#endregion
		
		#region event
		
		/// <summary>
		/// Gets or sets the judge event.
		/// </summary>
		/// <value>
		/// The judge event.
		/// </value>
		public Action<bool> JudgeEvent { get; set; }

		/// <summary>
		/// Gets or sets the toad event.
		/// </summary>
		/// <value>
		/// The load event.
		/// </value>
		public Action<bool> LoadEvent { get; set; }

		/// <summary>
		/// Gets or sets the show event.
		/// </summary>
		/// <value>
		/// The show event.
		/// </value>
		public Action<bool> ShowEvent { get; set; }

		/// <summary>
		/// Gets or sets the close event.
		/// </summary>
		/// <value>
		/// The close event.
		/// </value>
		public Action<bool> CloseEvent { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is loaded.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is loaded; otherwise, <c>false</c>.
		/// </value>
		public bool IsLoaded { get; set; }
		
		/// <summary>
		/// Gets the status.
		/// </summary>
		/// <value>
		/// The status.
		/// </value>
		public AdTable.Status Status { get; private set; }
		#endregion
	
		/// <summary>
		/// Gets the selected company.
		/// </summary>
		/// <value>
		/// The selected company.
		/// </value>
		public Company SelectedCompany {
			get {
				
				// The type tests map the current provider object back to Company, giving None
				// before the first Load creates one.
				if(adAndroidJavaObject is Mediation) {
					
					return Company.Mediation;
					
				}
				
				if(adAndroidJavaObject is AdMob) {
					
					return Company.AdMob;
					
				}
				
				if(adAndroidJavaObject is Nend) {
					
					return Company.Nend;
					
				}
				
				if(adAndroidJavaObject is Aster) {
					
					return Company.Aster;
					
				}
				
				if(adAndroidJavaObject is GameFeat) {
					
					return Company.GameFeat;
					
				}
				
				if(adAndroidJavaObject is DirectTap) {
					
					return Company.DirectTap;
					
				}
				
				if(adAndroidJavaObject is ObveZa) {
					
					return Company.ObveZa;
					
				}

				if(adAndroidJavaObject is AppliPromotion) {
					
					return Company.AppliPromotion;
					
				}

				return Company.None;
				
			}
		}
		
		private bool Skip {
			get {
			
				return false;
			
			}
		}
		
		/// <summary>
		/// Gets the ad square.
		/// </summary>
		/// <value>
		/// The ad square.
		/// </value>
		private Square AdSquare {
			get {
				
				// Without a target or camera, the square is all zeros.
				if(target == null || camera == null) {
					
					return new Square();
					
				}
				
				// The target is treated as a unit quad centred on its position, so lossyScale
				// gives its size in world units.
				var topLeft = new Vector3(target.transform.position.x - target.transform.lossyScale.x * 0.5f, target.transform.position.y + target.transform.lossyScale.y * 0.5f, target.transform.position.z);
				
				var bottomRight = new Vector3(target.transform.position.x + target.transform.lossyScale.x * 0.5f, target.transform.position.y - target.transform.lossyScale.y * 0.5f, target.transform.position.z);
				
				// The conversion goes world to viewport to screen. The target's z is kept, so a
				// perspective camera projects at the target's depth.
				topLeft = camera.ViewportToScreenPoint(camera.WorldToViewportPoint(topLeft));
				
				bottomRight = camera.ViewportToScreenPoint(camera.WorldToViewportPoint(bottomRight));
				
				// Unity screen y grows upward, while Android view coordinates grow downward, so
				// top and bottom are flipped against Screen.height. For example, a height of 1920
				// and a corner y of 1800 give a top of 120. Casting truncates toward zero.
				return new Square((int)topLeft.x, (int)(Screen.height - topLeft.y), (int)bottomRight.x, (int)(Screen.height - bottomRight.y));
				
			}
		}
		
		/// <summary>
		/// Play this instance.
		/// </summary>
		public void Play()
		{
			Play(null);
			
		}
		
		/// <summary>
		/// Play the specified finally.
		/// </summary>
		/// <param name='finally'>
		/// Finally.
		/// </param>
		public void Play(Action<bool> @finally) {
			
			Play(load, show, null, null, null, null, @finally);
			
		}
		
		/// <summary>
		/// Play the specified judgeResult, toadResult and showResult.
		/// </summary>
		/// <param name='judgeResult'>
		/// Judge result.
		/// </param>
		/// <param name='loadResult'>
		/// Load result.
		/// </param>
		/// <param name='showResult'>
		/// Show result.
		/// </param>
		/// <param name='closeResult'>
		/// Close result.
		/// </param>
		public void Play(Action<bool> judgeResult, Action<bool> loadResult, Action<bool> showResult, Action<bool> closeResult) {
			
			Play(load, show, judgeResult, loadResult, showResult, closeResult);
			
		}
		
		/// <summary>
		/// Play the specified load, show, judgeResult, toadResult, showResult and closeResult.
		/// </summary>
		/// <param name='load'>
		/// Load.
		/// </param>
		/// <param name='show'>
		/// Show.
		/// </param>
		/// <param name='judgeResult'>
		/// Judge result.
		/// </param>
		/// <param name='loadResult'>
		/// Load result.
		/// </param>
		/// <param name='showResult'>
		/// Show result.
		/// </param>
		/// <param name='closeResult'>
		/// Close result.
		/// </param>
		public void Play(bool load, bool show, Action<bool> judgeResult, Action<bool> loadResult, Action<bool> showResult, Action<bool> closeResult) {
			
			Play(load, show, judgeResult, loadResult, showResult, closeResult, null);
			
		}
		
		/// <summary>
		/// Play the specified load, show, judgeResult, loadResult, showResult, closeResult and finally.
		/// </summary>
		/// <param name='load'>
		/// Load.
		/// </param>
		/// <param name='show'>
		/// Show.
		/// </param>
		/// <param name='judgeResult'>
		/// Judge result.
		/// </param>
		/// <param name='loadResult'>
		/// Load result.
		/// </param>
		/// <param name='showResult'>
		/// Show result.
		/// </param>
		/// <param name='closeResult'>
		/// Close result.
		/// </param>
		/// <param name='finally'>
		/// Finally.
		/// </param>
		public void Play(bool load, bool show, Action<bool> judgeResult, Action<bool> loadResult, Action<bool> showResult, Action<bool> closeResult, Action<bool> @finally) {
			
			AdManager.RegisterAdController(this);
			
			this.load = load;
			
			this.show = show;
			
			// Cleared before activation, so OnEnable, which SetActive runs at once, takes its load
			// path rather than the show path.
			IsLoaded = false;
			
			if(!gameObject.activeSelf) {
				
				gameObject.SetActive(true);
				
			}
			
			JudgeEvent = judgeResult;
			
			LoadEvent = loadResult;
			
			ShowEvent = showResult;
			
			CloseEvent = closeResult;
			
			var exe = false;
			
			{
				
				// Judge and load results end the sequence only on failure; a success waits for
				// show or close. Both lambdas share exe, so finally runs at most once.
				Action<bool> local = (result) =>
				{
					
					if(exe || result || @finally == null) {
						
						return;
						
					}
					
					exe = true;
					
					@finally(result);
					
				};
				
				// The hooks are added on top of the handlers assigned above. Overloads that assign
				// these properties replace the combined delegate: Show(AlertDialog) sets ShowEvent
				// to null and Load(result, ...) sets LoadEvent to its argument, both dropping the
				// hook.
				JudgeEvent += local;
				
				LoadEvent += local;
				
			}
			
			{
				
				// Show and close end the sequence with whatever result they report.
				Action<bool> local = (result) =>
				{
					
					if(exe || @finally == null) {
						
						return;
						
					}
					
					exe = true;
					
					@finally(result);
					
				};
				
				ShowEvent += local;
				
				CloseEvent += local;
				
			}
			
			// Play itself only loads. Showing follows from OnLoadSuccess, or from the show flag
			// passed with an interstitial load.
			if(this.load) {
				
				Load();
				
			}
			
		}
		
		/// <summary>
		/// Load this instance.
		/// </summary>
		public void Load() {
			
			Load(LoadEvent);
			
		}
		
		/// <summary>
		/// Load the specified result.
		/// </summary>
		/// <param name='result'>
		/// Result.
		/// </param>
		public void Load(Action<bool> result) {
			
			Load(result, loadProgress, loadTimeOut, Utility.Japanese ? alertDialogJapanese : alertDialogEnglish);
			
		}
		
		/// <summary>
		/// Load the specified result, progress and timeOut.
		/// </summary>
		/// <param name='result'>
		/// Result.
		/// </param>
		/// <param name='progress'>
		/// Progress.
		/// </param>
		/// <param name='timeOut'>
		/// Time out.
		/// </param>
		public void Load(Action<bool> result, bool progress, float timeOut) {
			
			Load(result, progress, timeOut, Utility.Japanese ? alertDialogJapanese : alertDialogEnglish);
			
		}
		
		/// <summary>
		/// Load the specified result, progress, timeOut and alertDialog.
		/// </summary>
		/// <param name='result'>
		/// Result.
		/// </param>
		/// <param name='progress'>
		/// Progress.
		/// </param>
		/// <param name='timeOut'>
		/// Time out.
		/// </param>
		/// <param name='alertDialog'>
		/// Alert dialog.
		/// </param>
		public void Load(Action<bool> result, bool progress, float timeOut, AlertDialog alertDialog) {
			
			// ロード結果を登録
			LoadEvent = result;
			
			// プログレスの表示状態を保持
			loadProgress = progress;
			
			// タイムアウト時間を保持
			loadTimeOut = timeOut;
			
			// アラートダイログ情報を保持
			if(Utility.Japanese) {
				
				// Stored only in the slot for the current language. A null argument clears that
				// slot.
				alertDialogJapanese = alertDialog;
				
			} else {
				
				alertDialogEnglish = alertDialog;
				
			}
			
			// 広告IDを登録
			AdManager.RegisterAdController(this);
			// Kept in the static list so CloseAd and RemoveAd can find this controller by
			// adSetting.
			AddAdControllerList(this);
			
			// ロード済み状態
			IsLoaded = false;
			
			// 広告取得
			AdManager.Judge(adSetting, (ad, status) => {
				
				// 0スタート
				ad --;
				
				// 広告企業を保持
				adCompany = ad;
				
				// 判定結果
				var isAd = ad >= 0;
				
				// 判定結果実行
				if(JudgeEvent != null) {
					
					// The decrement above turns Judge's 1-based provider index into a 0-based one,
					// so a reported 0 or below arrives here as false. For example, 3 for an
					// interstitial becomes 2, which selects Nend.
					JudgeEvent(isAd);
					
				}
				
				// 広告なし
				if(!isAd && LoadEvent != null && (adType == AdType.Rectangle || adType == AdType.Dialog)) {
					
					// Rectangle and dialog have no failure branch in the switch below, so their
					// no-ad result is reported here. A dialog still goes on to load the ObveZa
					// fallback afterwards.
					LoadEvent(false);
					
				}
				
				// ステイータスを保持
				Status = status;
				
				switch(adType) {
				case AdType.Banner:
					
					switch(ad) {
					case 0: // Mediation
						adAndroidJavaObject = new Mediation(adType);
						break;
						
					default:
						
						// ロード失敗通知
						OnLoadFailure();
						
						return;
						
					}
					
					break;
				case AdType.Icon:
					
					switch(ad) {
					case 0: // Nend
						adAndroidJavaObject = new Nend(adType);
						break;
						
					case 1: // Aster
						adAndroidJavaObject = new Aster(adType);
						break;
						
					case 2: // GameFeat
						adAndroidJavaObject = new GameFeat(adType);
						break;
						
					case 3: // DirectTap
						adAndroidJavaObject = new DirectTap(adType);
						break;
						
					default:
						
						// ロード失敗通知
						OnLoadFailure();
						
						return;
					}
					
					break;
				case AdType.Rectangle:
					// No provider exists for rectangles. The field keeps whatever object an
					// earlier load left, possibly null.
					break;
					
				case AdType.Interstitial:
					
					switch(ad) {
					case 0: // AdMob
						adAndroidJavaObject = new AdMob(adType);
						break;
						
					case 1: // GameFeat
						adAndroidJavaObject = new GameFeat(adType);
						break;
						
					case 2: // Nend
						adAndroidJavaObject = new Nend(adType);
						break;
						
					case 3: // ObveZa
						adAndroidJavaObject = new ObveZa(adType, status.string01);
						break;
						
					case 4: // AppliPromotion
						adAndroidJavaObject = new AppliPromotion(adType);
						// There is no native load for this provider. Start and success are
						// reported at once and Show is called directly, because OnLoadSuccess
						// never auto-shows interstitials. This Show runs regardless of the show
						// flag.
						OnLoadStart();
						OnLoadSuccess();
						Show();
						return;
						
					case 5: // Mediation
						adAndroidJavaObject = new Mediation(adType);
						break;
						
					default:
						
						// ロード失敗通知
						OnLoadFailure();
						
						return;
						
					}
					
					break;
					
				case AdType.Dialog:
					
					// When IsConnect is false, a dialog always uses ObveZa, whatever Judge chose.
					if(AdManager.IsConnect) {
						
						switch(ad) {
						case 0: // AdMob
							adAndroidJavaObject = new AdMob(adType);
							break;
							
						case 1: // Nend
							adAndroidJavaObject = new Nend(adType);
							break;
							
						default:
							
							adAndroidJavaObject = new ObveZa(adType);
							break;
							
						}
						
					} else { // 独自CPM非表示
						
						adAndroidJavaObject = new ObveZa(adType);
							
					}
					
					break;
				}
				
				// This passes the field, which for a rectangle is the object from an earlier load.
				Load(adAndroidJavaObject, adType);
			
			} /* ロード */);
			
		}
		
		/// <summary>
		/// Load the specified adAndroidJavaObject and adType.
		/// </summary>
		/// <param name='adAndroidJavaObject'>
		/// Ad android java object.
		/// </param>
		/// <param name='adType'>
		/// Ad type.
		/// </param>
		private void Load(AdAndroidJavaObject adAndroidJavaObject, AdType adType) {
			
			if(adAndroidJavaObject == null) {
				
				return;
				
			}
			
			switch(adType) {
			case AdType.Banner:

				// The square is computed once, at load time. Later movement of target is not sent.
				adAndroidJavaObject.LoadBanner(AdManager.GameObject, AdSquare);
				
				break;
				
			case AdType.Icon:

				adAndroidJavaObject.LoadIcon(AdManager.GameObject, AdSquare);
				
				break;
				
			case AdType.Rectangle:

				adAndroidJavaObject.LoadRectangle(AdManager.GameObject, AdSquare);
				
				break;
				
			case AdType.Interstitial:

				// The show-after-load flag sent is show && showProgress, so with showProgress off
				// this request loads the interstitial without showing it.
				adAndroidJavaObject.LoadInterstitial(AdManager.GameObject, show && showProgress, loadProgress, loadLimit, loadTimeOut);

				break;

			case AdType.Dialog:

				adAndroidJavaObject.LoadDialog(AdManager.GameObject);

				break;
			}
			
		}
		
		/// <summary>
		/// Show this instance.
		/// </summary>
		public void Show() {
			
			Show(ShowEvent, showProgress, showLimit, showTimeOut, Utility.Japanese ? alertDialogJapanese : alertDialogEnglish);
			
		}
		
		/// <summary>
		/// Show the specified result.
		/// </summary>
		/// <param name='result'>
		/// Result.
		/// </param>
		public void Show(Action<bool> result) {
			
			Show(result, showProgress, showLimit, showTimeOut, Utility.Japanese ? alertDialogJapanese : alertDialogEnglish);
			
		}
		
		/// <summary>
		/// Show the specified result, showProgress, showLimit and showTimeOut.
		/// </summary>
		/// <param name='result'>
		/// Result.
		/// </param>
		/// <param name='showProgress'>
		/// Show progress.
		/// </param>
		/// <param name='showLimit'>
		/// Show limit.
		/// </param>
		/// <param name='showTimeOut'>
		/// Show time out.
		/// </param>
		public void Show(Action<bool> result, bool showProgress, float showLimit, float showTimeOut) {
			
			Show(result, showProgress, showLimit, showTimeOut, Utility.Japanese ? alertDialogJapanese : alertDialogEnglish);
			
		}
		
		/// <summary>
		/// Show the specified alertDialog.
		/// </summary>
		/// <param name='alertDialog'>
		/// Alert dialog.
		/// </param>
		public void Show(AlertDialog alertDialog) {
			
			Show(null, showProgress, showLimit, showTimeOut, alertDialog);
			
		}
		
		/// <summary>
		/// Show the specified result, progress, limit, timeOut and alertDialog.
		/// </summary>
		/// <param name='result'>
		/// Result.
		/// </param>
		/// <param name='progress'>
		/// Progress.
		/// </param>
		/// <param name='limit'>
		/// Limit.
		/// </param>
		/// <param name='timeOut'>
		/// Time out.
		/// </param>
		/// <param name='alertDialog'>
		/// Alert dialog.
		/// </param>
		public void Show(Action<bool> result, bool progress, float limit, float timeOut, AlertDialog alertDialog) {
			
			// プログレスの表示状態を保持
			showProgress= progress;
			
			// リミット値を保持
			showLimit = limit;
			
			// タイムアウト値を保持
			showTimeOut = timeOut;
			
			// ショウ結果を登録
			ShowEvent = result;
			
			// 広告IDを登録
			AdManager.RegisterAdController(this);
			
			// Only an exact AdController drives the Java object. Subclasses still store the
			// settings and register, but make no native show call.
			if(GetType() == typeof(AdController)) {
				var adObject = adAndroidJavaObject;

				// 広告取得
				if(adObject == null) {
				
					return;
				
				}

				switch(adType) {
				case AdType.Banner:

					adObject.ShowBanner();
					
					break;
					
				case AdType.Icon:

					adObject.ShowIcon();
					
					break;
					
				case AdType.Rectangle:

					adObject.ShowRectangle();
					
					break;
					
				case AdType.Interstitial:

					// The wall is requested and then show success and close are reported at once.
					// OnCloseSuccess then reloads when showLaterLoad is set.
					if(adObject is AppliPromotion) { // AppliPromotion
						
						adObject.ShowInterstitial();
						
						OnShowSuccess();
						
						OnCloseStart();
						
						OnCloseSuccess();
						
					} else {
						
						adObject.ShowInterstitial(progress, limit, timeOut);
						
					}

					break;

				case AdType.Dialog:
					
					// This needs positiveButton and negativeButton set whenever neutralButton is,
					// and Status set by an earlier Load. The texts are written into the stored
					// dialog, so they persist for later shows.
					if(alertDialog != null && alertDialog.neutralButton != null) {
						
						// The neutral text always takes string02, even when it is empty. Positive
						// and negative keep their own text unless the status supplies one.
						alertDialog.neutralButton.text = Status.string02;
						
						alertDialog.positiveButton.text = string.IsNullOrEmpty(Status.string03) ? alertDialog.positiveButton.text : Status.string03;
						
						alertDialog.negativeButton.text = string.IsNullOrEmpty(Status.string04) ? alertDialog.negativeButton.text : Status.string04;
						
					}

					adObject.ShowDialog(alertDialog);

					break;
					
				}
			}
		}
		
		/// <summary>
		/// Close the specified result.
		/// </summary>
		/// <param name='result'>
		/// Result.
		/// </param>
		public void Close(Action<bool> result) {
			
			CloseEvent = result;
			
			Close();
			
		}
		
		/// <summary>
		/// Close this instance.
		/// </summary>
		public void Close() {
			
			// 広告取得
			if(adAndroidJavaObject == null) {
				
				return;
				
			}
			
			adAndroidJavaObject.Close();
			
			// Cleared after closing, so the next OnEnable loads again instead of showing.
			IsLoaded = false;
		}
		
		#endregion
		
		#region unity message method
		
		/// <summary>
		/// Raises the enable event.
		/// </summary>
		protected virtual void OnEnable() {
			
			// ロード済みの場合はショウ
			if(onEnable) {
				
				// When already loaded, the ad is shown again only if automatic show is on; nothing
				// is reloaded.
				if(IsLoaded) {

					// 自動表示が有効な場合はショウ
					if(show) {
						
						Show();
						
					}

				} else {
				
					// 認証完了後イベント
					Action<AdTable> local = (adTable) =>
					{
						
						// 自動ロードが有効な場合はロード
						if(load) {
							
							Load();
							
						}
						
					};
					
					// ローカル関数を実行
					if(AdManager.IsLoaded) {
						
						local(null);
					
					// ローカル関数を登録
					} else {
						
						// Removed before adding, so repeated enables before AdManager finishes
						// loading do not queue the load more than once.
						AdManager.StartExecute -= local;
						
						AdManager.StartExecute += local;
						
					}
				} // IsLoaded
			}
		}
		
		/// <summary>
		/// Raises the disable event.
		/// </summary>
		protected virtual void OnDisable() {
			
			if(onDisable) {
				
				Close();
				
			}
		}
		
		/// <summary>
		/// Raises the click event.
		/// </summary>
		protected virtual void OnClick() {
			
			if(onClick) {
				
				Play();
				
			}
			
		}
		
		/// <summary>
		/// Execute this instance.
		/// </summary>
		protected override void Execute() {
			
			// Only dialog controllers react to Execute.
			if(adType == AdType.Dialog) {
				
				Show();
				
			}
			
		}
		
		/// <summary>
		/// Raises the load start event.
		/// </summary>
		public void OnLoadStart() {
			
			Log("OnLoadStart");
			
		}
		
		/// <summary>
		/// Raises the load success event.
		/// </summary>
		public void OnLoadSuccess() {
			
			// ロード済み状態を保存
			IsLoaded = true;
			
			// IsLoaded is set before LoadEvent runs, so handlers already see the loaded state.
			Log("OnLoadSuccess");
			
			if(LoadEvent != null) {
				
				LoadEvent(true);
				
			}
			
			if(show) {
				
				// Interstitials are excluded because their load request already carried the show
				// flag.
				if(adType != AdType.Interstitial) {
					
					Show();
					
				}
			}
		}
		
		/// <summary>
		/// Raises the load failure event.
		/// </summary>
		public void OnLoadFailure() {
			
			Log("OnLoadFailure");
			
			if(LoadEvent != null) {
				
				LoadEvent(false);
				
			}
			
		}

		/// <summary>
		/// Raises the show start event.
		/// </summary>
		public void OnShowStart() {

			Log("OnShowStart");

		}

		/// <summary>
		/// Raises the show success event.
		/// </summary>
		public void OnShowSuccess() {

			Log("OnShowSuccess");
			
			if(ShowEvent != null) {
				
				ShowEvent(true);
				
			}
			
		}

		/// <summary>
		/// Raises the show failure event.
		/// </summary>
		public void OnShowFailure() {

			Log("OnShowFailure");
			
			if(ShowEvent != null) {
				
				ShowEvent(false);
				
			}

		}
		
		/// <summary>
		/// Raises the close start event.
		/// </summary>
		public void OnCloseStart() {

			Log("OnCloseStart");

		}
		
		/// <summary>
		/// Raises the close success event.
		/// </summary>
		public void OnCloseSuccess() {

			Log("OnCloseSuccess");
			
			if(CloseEvent != null) {
				
				CloseEvent(true);
				
			}
			
			// This runs after both a successful and a failed close.
			OnCloseFinally();

		}
		
		/// <summary>
		/// Raises the close failure event.
		/// </summary>
		public void OnCloseFailure() {

			Log("OnCloseFailure");
			
			if(CloseEvent != null) {
				
				CloseEvent(false);
				
			}

			OnCloseFinally();

		}
		
		/// <summary>
		/// Raises the close finally event.
		/// </summary>
		protected void OnCloseFinally() {
			
			// 次の広告をロード
			if(showLaterLoad) {
				
				Load();
				
			}
			
		}
		
		/// <summary>
		/// Raises the click ad event.
		/// </summary>
		public void OnClickAd() {
			
			Log("OnClickAd");
			
		}
		
		/// <summary>
		/// Raises the leave application event.
		/// </summary>
		public void OnLeaveApplication() {

			Log("OnLeaveApplication");

		}
		
		/// <summary>
		/// Raises the return from ad event.
		/// </summary>
		public void OnReturnFromAd() {

			Log("OnReturnFromAd");

		}
		
		/// <summary>
		/// Log the specified add.
		/// </summary>
		/// <param name='add'>
		/// Add.
		/// </param>
		private void Log(string add) {
			
			var adTypeString = adType.ToString();
			
			switch(adType) {
			case AdType.Banner:
				
				// adCompany holds the 0-based index set in the Judge callback, so these checks
				// follow the provider order used in Load's switch.
				if(adCompany == 0) {
					
					adTypeString += " : " + Banner.Mediation.ToString();
					
				}
				
				break;
				
			case AdType.Icon:
				
				if(adCompany == 0) {
					
					adTypeString += " : " + Icon.Nend.ToString();
					
				} else if(adCompany == 1) {
					
					adTypeString += " : " + Icon.Aster.ToString();
					
				} else if(adCompany == 2) {
					
					adTypeString += " : " + Icon.GameFeat.ToString();
					
				} else if(adCompany == 3) {
					
					adTypeString += " : " + Icon.DirectTap.ToString();
					
				}
				
				break;
				
			case AdType.Rectangle:
				break;
				
			case AdType.Interstitial:
				
				if(adCompany == 0) {
					
					adTypeString += " : " + Interstitial.AdMob.ToString();
					
				} else if(adCompany == 1) {
					
					adTypeString += " : " + Interstitial.GameFeat.ToString();
					
				} else if(adCompany == 2) {
					
					adTypeString += " : " + Interstitial.Nend.ToString();
					
				} else if(adCompany == 3) {
					
					adTypeString += " : " + Interstitial.ObveZa.ToString();

				} else if(adCompany == 4) {

					adTypeString += " : " + Interstitial.AppliPromotion.ToString();

				} else if(adCompany == 5) {

					adTypeString += " : " + Interstitial.Mediation.ToString();

				}
				
				break;
				
			case AdType.Dialog:

				// Logging has a side effect here. When not connected and no object exists yet, an
				// ObveZa object is created and stored.
				if(AdManager.IsConnect) {
				
					if(adCompany == 0) {
						
						adTypeString += " : " + AdController.Dialog.AdMob.ToString();
						
					} else if(adCompany == 1) {
						
						adTypeString += " : " + AdController.Dialog.Nend.ToString();
						
					}
					
				} else {
					
					// 広告取得
					if(adAndroidJavaObject == null) adAndroidJavaObject = new AdController.ObveZa(adType);
					
					adTypeString += " : " + "ObveZa";
					
				}
				
				break;
			}
			
			Debug.Log(adTypeString + " : " + add);
			
		}
		#endregion
		
		#region positive, neutral, negative action.
		
		/// <summary>
		/// Ons the positive.
		/// </summary>
		protected virtual void Positive(string value) {
			
			if(applicationQuit) {
				
				Application.Quit();
				
			}
			
		}
		
		/// <summary>
		/// Ons the neutral.
		/// </summary>
		protected virtual void Neutral(string value) {
			
			// Opens string01 from the last Judge status, the same value ObveZa receives as its
			// interstitial URL.
			if(openUrl && Status != null && !string.IsNullOrEmpty(Status.string01)) {
				
				Application.OpenURL(Status.string01);
				
			}
			
		}
		#endregion
		
		#region static method

		/// <summary>
		/// Adds the ad controller list.
		/// </summary>
		/// <param name='adController'>
		/// Ad controller.
		/// </param>
		private static void AddAdControllerList(AdController adController) {
			
			// 存在しない場合は未処理
			if(adController == null) {
				
				return;
				
			}
			
			// 配列未作成時に初期化
			if(AdControllerList == null) {
				
				AdControllerList = new List<AdController>();
				
			}
			
			// 配列をループ
			for(var i = AdControllerList.Count - 1; i >= 0; i--) {
				
				// 値が存在しない場合は配列から削除
				if(AdControllerList[i] == null) {
					
					// Destroyed Unity objects compare equal to null, so this also prunes
					// controllers that were destroyed. Iterating backwards keeps the indexes valid
					// after RemoveAt.
					AdControllerList.RemoveAt(i);
					
					continue;
					
				}
				  
				// 値が同一の場合は登録済み
				if(AdControllerList[i] == adController) {
					
					// When the controller is already present, return early so the list holds each
					// controller only once. Entries before it are not pruned on this pass.
					return;
					
				}
				
			}
			
			// 配列に値を格納
			AdControllerList.Add(adController);
			
		}
		
		/// <summary>
		/// Closes the ad.
		/// </summary>
		/// <param name='adSetting'>
		/// Ad setting.
		/// </param>
		public static void CloseAd(AdSetting adSetting) {
			
			// 配列が存在しない場合は処理なし
			if(AdControllerList == null) {
				
				return;
				
			}
			
			// 配列をループ
			for(var i = AdControllerList.Count - 1; i >=0; i--) {
				
				// 値が存在しない場合は配列から削除
				if(AdControllerList[i] == null) {
					
					// Matched by comparing adSetting with ==, so every controller sharing the
					// setting is closed.
					AdControllerList.RemoveAt(i);
					
				} else if(AdControllerList[i].adSetting == adSetting){ // 第一引数をチェック
					
					// クローズ
					AdControllerList[i].Close();
					
				}
				
			}
			
		}

		/// <summary>
		/// Removes the ad.
		/// </summary>
		/// <param name='adSetting'>
		/// Ad setting.
		/// </param>
		public static void RemoveAd(AdSetting adSetting) {
			
			// クローズ
			CloseAd(adSetting);
			
			// 配列が存在しない場合は処理なし
			if(AdControllerList == null) {
				
				return;
				
			}
			
			// 配列をループ
			for(var i = AdControllerList.Count - 1; i >=0; i--) {
				
				// 値が存在しない場合は配列から削除
				if(AdControllerList[i] == null) {
					
					// CloseAd has already closed these controllers. Destroy takes effect at the
					// end of the frame, but the entry leaves the list now.
					AdControllerList.RemoveAt(i);
					
				} else if(AdControllerList[i].adSetting == adSetting){ // 第一引数をチェック
					
					// 破棄
					Destroy(AdControllerList[i]);
					
					// 配列から削除
					AdControllerList.RemoveAt(i);
					
				}
				
			}
			
		}
		#endregion
	}
}
