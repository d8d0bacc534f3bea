using UnityEngine;
using System.Collections.Generic;

namespace Cross.Android.Ad {
	public partial class AdController {
		
		#region class
		
		/// <summary>
		/// Alert dialog.
		/// </summary>
		[System.Serializable]
		public class AlertDialog {
			
			/// <summary>
			/// The icon.
			/// </summary>
			public R.drawable icon = R.drawable.ic_dialog_alert;

			/// <summary>
			/// The title.
			/// </summary>
			public string title = string.Empty;

			/// <summary>
			/// The message.
			/// </summary>
			public string message = string.Empty;

			/// <summary>
			/// The positive button.
			/// </summary>
			public Button positiveButton;

			/// <summary>
			/// The neutral button.
			/// </summary>
			public Button neutralButton;

			/// <summary>
			/// The negative button.
			/// </summary>
			public Button negativeButton;

			/// <summary>
			/// The params.
			/// </summary>
			public object[] @params;

			/// <summary>
			/// Initializes a new instance of the <see cref="AlertDialog"/> class.
			/// </summary>
			public AlertDialog() {
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="AlertDialog"/> class.
			/// </summary>
			/// <param name='icon'>
			/// Icon.
			/// </param>
			/// <param name='title'>
			/// Title.
			/// </param>
			/// <param name='message'>
			/// Message.
			/// </param>
			/// <param name='positiveButton'>
			/// Positive button.
			/// </param>
			/// <param name='neutralButton'>
			/// Neutral button.
			/// </param>
			/// <param name='negativeButton'>
			/// Negative button.
			/// </param>
			/// <param name='params'>
			/// Parameters.
			/// </param>
			public AlertDialog(R.drawable icon, string title, string message, Button positiveButton, Button neutralButton, Button negativeButton, params object[] @params) {
				// Serializable, so a controller can keep one instance per language in its
				// serialized fields.
				this.icon = icon;
				this.title = title;
				this.message = message;
				this.positiveButton = positiveButton;
				this.neutralButton = neutralButton;
				this.negativeButton = negativeButton;
				this.@params = @params;
			}
			
			/// <summary>
			/// Button.
			/// </summary>
			[System.Serializable]
			public class Button {
			
				/// <summary>
				/// The text.
				/// </summary>
				public string text = string.Empty;
				
				/// <summary>
				/// The game object.
				/// </summary>
				public GameObject gameObject;
				
				/// <summary>
				/// The method.
				/// </summary>
				public string method = string.Empty;
				
				/// <summary>
				/// The value.
				/// </summary>
				public string value = string.Empty;
				
				/// <summary>
				/// Initializes a new instance of the <see cref="Button"/> class.
				/// </summary>
				public Button() {
				}
				
				/// <summary>
				/// Initializes a new instance of the <see cref="Button"/> class.
				/// </summary>
				/// <param name='text'>
				/// Text.
				/// </param>
				/// <param name='gameObject'>
				/// Game object.
				/// </param>
				/// <param name='method'>
				/// Method.
				/// </param>
				/// <param name='value'>
				/// Value.
				/// </param>
				public Button(string text, GameObject gameObject, string method, string value) {
					// text, method and value are sent to Java as strings, while gameObject is
					// reduced to its name.
					this.text = text;
					this.gameObject = gameObject;
					this.method = method;
					this.value = value;
				}
			}
		}
		
		/// <summary>
		/// Ad android java object.
		/// </summary>
		public abstract class AdAndroidJavaObject {
			
			/// <summary>
			/// The name of the package.
			/// </summary>
			private const string PackageName = "com.obveza.ad";
			
			/// <summary>
			/// The split.
			/// </summary>
			private const string Split = "_";
			
			/// <summary>
			/// The ajo.
			/// </summary>
			private AndroidJavaObject ajo;
			
			/// <summary>
			/// Initializes a new instance of the <see cref="AdAndroidJavaObject"/> class.
			/// </summary>
			public AdAndroidJavaObject(AdType adType) {
				
				// 広告種別
				AdType = adType;
				
				// 広告IDを生成
				Id = System.Guid.NewGuid().ToString();
			}
			
			/// <summary>
			/// Gets or sets the type of the icon.
			/// </summary>
			/// <value>
			/// The type of the icon.
			/// </value>
			protected virtual string Icon { get; set; }
			
			/// <summary>
			/// Gets or sets the type of the banner.
			/// </summary>
			/// <value>
			/// The type of the banner.
			/// </value>
			protected virtual string Banner { get; set; }
			
			/// <summary>
			/// Gets or sets the type of the rectangle.
			/// </summary>
			/// <value>
			/// The type of the rectangle.
			/// </value>
			protected virtual string Rectangle { get; set; }
			
			/// <summary>
			/// Gets or sets the type of the interstitial.
			/// </summary>
			/// <value>
			/// The type of the interstitial.
			/// </value>
			protected virtual string Interstitial { get; set; }
			
			/// <summary>
			/// Gets or sets the type of the dialog.
			/// </summary>
			/// <value>
			/// The type of the dialog.
			/// </value>
			protected virtual string Dialog { get; set; }
			
			/// <summary>
			/// Gets the type of the ad.
			/// </summary>
			/// <value>
			/// The type of the ad.
			/// </value>
			public AdType AdType { get; private set; }
			
			/// <summary>
			/// Gets the identifier.
			/// </summary>
			/// <value>
			/// The identifier.
			/// </value>
			public string Id { get; private set; }
			
			/// <summary>
			/// Gets the AJO.
			/// </summary>
			/// <value>
			/// The AJO.
			/// </value>
			private AndroidJavaObject AJO {
				get {
					
					// The Java object is built lazily on first use. The class name is PackageName
					// plus the subclass's name for the current AdType; for example, Nend with
					// AdType.Icon gives "com.obveza.ad.NendIcon". A type the subclass does not
					// override leaves the name as "com.obveza.ad.", and construction then fails.
					if(ajo == null) {
						
						var className = PackageName + ".";
						
						switch(this.AdType) {
						case AdType.Icon:
							
							// クラス名の作成
							className += this.Icon;
							
							break;
							
						case AdType.Banner:
							
							// クラス名の作成
							className += this.Banner;
							
							break;
							
						case AdType.Rectangle:
							
							// クラス名の作成
							className += this.Rectangle;
							
							break;
							
						case AdType.Interstitial:
							
							// クラス名の作成
							className += this.Interstitial;
							
							break;

						case AdType.Dialog:
							
							// クラス名の作成
							className += this.Dialog;
							
							break;
						}
						
						// A missing Java class throws here. The exception is swallowed and ajo
						// stays null. Because a failure is not remembered, every later access
						// tries the construction again and logs again.
						try{
							
							// ジャバオブジェクトの作成
							ajo = new AndroidJavaObject(className);
							
						} catch {
							
						}
						
						if(ajo == null) {
							
							Debug.Log("Cross.Android.Ad.AdController.AdAndroidJavaObject.AJO : \"" + className + "\" not exist.");
							
						}
					}
					return ajo;
				}
			}
			
			/// <summary>
			/// Loads the interstitial.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='show'>
			/// Show.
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
			public virtual void LoadInterstitial(GameObject manager, bool show, bool progress, float limit, float timeOut) {
				
			}
			
			/// <summary>
			/// Loads the interstitial.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='show'>
			/// Show.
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
			/// <param name='args'>
			/// Arguments.
			/// </param>
			protected void LoadInterstitial(GameObject manager, bool show, bool progress, float limit, float timeOut, params object[] args) {
				
				// Arguments for the Java "load" are [manager name, Id, show, progress, limit,
				// timeOut, joined extras]. Id is the GUID made when this instance was constructed,
				// so every load from one instance carries the same Id.
				Call(
				
					"load",
				
					ToObjectArray(
						
						manager, 
						
						Id,
						
						show,
						
						progress,
						
						limit,
						
						timeOut,
						
						args
						
					)
				);
			}
			
			/// <summary>
			/// Loads the banner.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='square'>
			/// Square.
			/// </param>
			public virtual void LoadBanner(GameObject manager, Square square) {
				
			}
			
			/// <summary>
			/// Loads the banner.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='square'>
			/// Square.
			/// </param>
			/// <param name='args'>
			/// Arguments.
			/// </param>
			protected void LoadBanner(GameObject manager, Square square, params object[] args) {
				
				// Arguments are [manager name, Id, left, top, right, bottom, joined extras]. The
				// square is in screen pixels measured from the top edge.
				Call(
				
					"load",
				
					ToObjectArray(
						
						manager, 
						
						Id,
						
						square.left,
						
						square.top,
						
						square.right,
						
						square.bottom,
						
						args
						
					)
				);
			}
			
			/// <summary>
			/// Loads the icon.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='square'>
			/// Square.
			/// </param>
			public virtual void LoadIcon(GameObject manager, Square square) {
				
			}

			/// <summary>
			/// Loads the icon.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='square'>
			/// Square.
			/// </param>
			/// <param name='args'>
			/// Arguments.
			/// </param>
			protected void LoadIcon(GameObject manager, Square square, params object[] args) {
				
				// This uses the same seven-value layout as LoadBanner. Nend sends "spotID_apiKey"
				// as the last value.
				Call(
				
					"load",
				
					ToObjectArray(
						
						manager, 
						
						Id,
						
						square.left,
						
						square.top,
						
						square.right,
						
						square.bottom,
						
						args
						
					)
				);
			}
			
			/// <summary>
			/// Loads the rectangle.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='square'>
			/// Square.
			/// </param>
			public virtual void LoadRectangle(GameObject manager, Square square) {
				
			}
			
			/// <summary>
			/// Loads the rectangle.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='square'>
			/// Square.
			/// </param>
			/// <param name='args'>
			/// Arguments.
			/// </param>
			protected void LoadRectangle(GameObject manager, Square square, params object[] args) {
				
				// This uses the same seven-value layout as LoadBanner.
				Call(
				
					"load",
				
					ToObjectArray(
						
						manager, 
						
						Id,
						
						square.left,
						
						square.top,
						
						square.right,
						
						square.bottom,
						
						args
						
					)
				);
			}
			
			/// <summary>
			/// Loads the dialog.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			public virtual void LoadDialog(GameObject manager) {
				
			}
			
			protected void LoadDialog(GameObject manager, params object[] args) {
				
				// Only three values are sent: manager name, Id and the joined extras.
				Call(
				
					"load",
				
					ToObjectArray(
						
						manager, 
						
						Id,
						
						args
						
					)
				);
			}
			
			/// <summary>
			/// Shows the interstitial.
			/// </summary>
			public virtual void ShowInterstitial() {
				
				Call("show");
				
			}
			
			/// <summary>
			/// Shows the interstitial.
			/// </summary>
			/// <param name='progress'>
			/// Progress.
			/// </param>
			/// <param name='limit'>
			/// Limit.
			/// </param>
			/// <param name='timeOut'>
			/// Time out.
			/// </param>
			public virtual void ShowInterstitial(bool progress, float limit, float timeOut) {
				
				// Unlike load, this show sends only these three values, without the manager name
				// or Id.
				Call("show", progress, limit, timeOut);
				
			}
			
			/// <summary>
			/// Shows the banner.
			/// </summary>
			public virtual void ShowBanner() {
				
				Call("show");
				
			}
			
			/// <summary>
			/// Shows the icon.
			/// </summary>
			public virtual void ShowIcon() {
				
				Call("show");
				
			}
			
			/// <summary>
			/// Shows the rectangle.
			/// </summary>
			public virtual void ShowRectangle() {
				
				Call("show");
				
			}

			/// <summary>
			/// Shows the dialog.
			/// </summary>
			public virtual void ShowDialog(AlertDialog alertDialog) {
				
				// A null dialog sends nothing to Java.
				if(alertDialog == null) {
					
					return;
					
				}
				
				// Every field starts empty so that an absent button still fills its four slots in
				// the fixed fifteen-value layout.
				var PositiveText = string.Empty;
				
				var PositiveGameObject = string.Empty;
				
				var PositiveMethod = string.Empty;
				
				var PositiveValue = string.Empty;
				
				var NeutralText = string.Empty;
				
				var NeutralGameObject = string.Empty;
				
				var NeutralMethod = string.Empty;
				
				var NeutralValue = string.Empty;
				
				var NegativeText = string.Empty;
				
				var NegativeGameObject = string.Empty;
				
				var NegativeMethod = string.Empty;
				
				var NegativeValue = string.Empty;
				
				if(alertDialog.positiveButton != null) {
					
					PositiveText = alertDialog.positiveButton.text;
					
					// Only the name of the target object is sent to Java. An unset object is sent
					// as an empty string.
					PositiveGameObject = alertDialog.positiveButton.gameObject == null ? string.Empty : alertDialog.positiveButton.gameObject.name;
					
					PositiveMethod = alertDialog.positiveButton.method;
					
					PositiveValue = alertDialog.positiveButton.value;
					
				}
				
				if(alertDialog.neutralButton != null) {

					NeutralText = alertDialog.neutralButton.text;

					NeutralGameObject = alertDialog.neutralButton.gameObject == null ? string.Empty : alertDialog.neutralButton.gameObject.name;
					
					NeutralMethod = alertDialog.neutralButton.method;
					
					NeutralValue = alertDialog.neutralButton.value;

				}
				
				if(alertDialog.negativeButton != null) {
					
					NegativeText = alertDialog.negativeButton.text;
					
					NegativeGameObject = alertDialog.negativeButton.gameObject == null ? string.Empty : alertDialog.negativeButton.gameObject.name;
					
					NegativeMethod = alertDialog.negativeButton.method;
					
					NegativeValue = alertDialog.negativeButton.value;
					
				}
				
				// The icon enum is sent as its int value. The array is passed as the whole
				// argument list, not wrapped in another array.
				Call("show", ToObjectArray((int)alertDialog.icon, alertDialog.title, alertDialog.message, PositiveText, PositiveGameObject, PositiveMethod, PositiveValue, 
					NeutralText, NeutralGameObject, NeutralMethod, NeutralValue, NegativeText, NegativeGameObject, NegativeMethod, NegativeValue));
				
			}

			/// <summary>
			/// Close this instance.
			/// </summary>
			public virtual void Close() {
				
				Call("close");
				
			}
			
			/// <summary>
			/// Call the specified methodName and args.
			/// </summary>
			/// <param name='methodName'>
			/// Method name.
			/// </param>
			/// <param name='args'>
			/// Arguments.
			/// </param>
			protected void Call(string methodName, params object[] args) {
				
				// With no Java object, every operation returns without doing anything, so nothing
				// is requested from Java for this instance.
				if(AJO == null) {
					
					return;
					
				}
				
				// Exceptions from the Java call are logged and dropped, so callers get no failure
				// signal. The log shows the package and method name, not the resolved class.
				try{
				
					AJO.Call(methodName, args);
					
				} catch {
					
					Debug.Log("Cross.Android.Ad.AdController.AdAndroidJavaObject.Call : \"" + PackageName + "." + methodName + "\" not exist.");
				
				}
			}
			
			/// <summary>
			/// Converts to objectarray.
			/// </summary>
			/// <returns>
			/// The objectarray.
			/// </returns>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='id'>
			/// Identifier.
			/// </param>
			/// <param name='left'>
			/// Left.
			/// </param>
			/// <param name='top'>
			/// Top.
			/// </param>
			/// <param name='right'>
			/// Right.
			/// </param>
			/// <param name='bottom'>
			/// Bottom.
			/// </param>
			/// <param name='args'>
			/// Arguments.
			/// </param>
			private object[] ToObjectArray(GameObject manager, string id, int left, int top, int right, int bottom, params object[] args) {
				
				var argsList = new List<object>();

				// Only the manager's name is sent. A missing manager is sent as an empty string,
				// never null.
				argsList.Add(manager == null ? string.Empty : manager.name);
				
				argsList.Add(id);
				
				argsList.Add(left);
				
				argsList.Add(top);
				
				argsList.Add(right);

				argsList.Add(bottom);

				// Extra args are joined with Split into one trailing string, and a null keeps its
				// slot as an empty field. For example, {"a", null, "c"} gives "a__c" and {null,
				// "b"} gives "_b". A null or empty args array gives "". A value that itself
				// contains "_" cannot be told apart from two separate fields.
				var text = string.Empty;

				if(args != null && args.Length > 0) {

					for(int i = 0, ie = args.Length; i < ie; i++) {

						if(args[i] == null) {
							
							text += i == 0 ? string.Empty : Split;
							
						} else if(i == 0) {
	
							text += args[i].ToString();
	
						} else {
						
							text += Split + args[i].ToString();
							
						}
					}
				}
				
				// The joined text is always the last element, so the Java method always receives
				// the same number of values. Here that is seven, e.g. [name, id, 10, 20, 110, 100,
				// "spot_key"].
				argsList.Add(text);
				
				return argsList.ToArray();
			}
			
			/// <summary>
			/// Converts to objectarray.
			/// </summary>
			/// <returns>
			/// The objectarray.
			/// </returns>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='id'>
			/// Identifier.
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
			/// <param name='args'>
			/// Arguments.
			/// </param>
			private object[] ToObjectArray(GameObject manager, string id, bool show, bool progress, float limit, float timeOut, params object[] args) {
				
				// The interstitial layout is [name, id, show, progress, limit, timeOut, joined
				// args]. These seven values follow the same joining rules as the square overload.
				var argsList = new List<object>();
				
				argsList.Add(manager == null ? string.Empty : manager.name);
				
				argsList.Add(id);
				
				argsList.Add(show);
				
				argsList.Add(progress);
				
				argsList.Add(limit);
				
				argsList.Add(timeOut);

				var text = string.Empty;

				if(args != null && args.Length > 0) {

					for(int i = 0, ie = args.Length; i < ie; i++) {

						if(args[i] == null) {
							
							text += i == 0 ? string.Empty : Split;
							
						} else if(i == 0) {
	
							text += args[i].ToString();
	
						} else {
						
							text += Split + args[i].ToString();
							
						}
					}
				}
				
				argsList.Add(text);

				return argsList.ToArray();
			}
			
			/// <summary>
			/// Converts to objectarray.
			/// </summary>
			/// <returns>
			/// The objectarray.
			/// </returns>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='id'>
			/// Identifier.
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
			/// <param name='args'>
			/// Arguments.
			/// </param>
			private object[] ToObjectArray(GameObject manager, string id, bool progress, float limit, float timeOut, params object[] args) {
				
				var argsList = new List<object>();
				
				argsList.Add(manager == null ? string.Empty : manager.name);
				
				argsList.Add(id);
				
				argsList.Add(progress);
				
				argsList.Add(limit);
				
				argsList.Add(timeOut);

				var text = string.Empty;

				if(args != null && args.Length > 0) {

					for(int i = 0, ie = args.Length; i < ie; i++) {

						if(args[i] == null) {
							
							text += i == 0 ? string.Empty : Split;
							
						} else if(i == 0) {
	
							text += args[i].ToString();
	
						} else {
						
							text += Split + args[i].ToString();
							
						}
					}
				}
				
				argsList.Add(text);

				return argsList.ToArray();
			}
			
			/// <summary>
			/// Converts to objectarray.
			/// </summary>
			/// <returns>
			/// The objectarray.
			/// </returns>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='id'>
			/// Identifier.
			/// </param>
			/// <param name='args'>
			/// Arguments.
			/// </param>
			private object[] ToObjectArray(GameObject manager, string id, params object[] args) {
				
				// The dialog layout is [name, id, joined args], three values in all.
				var argsList = new List<object>();

				argsList.Add(manager == null ? string.Empty : manager.name);
				
				argsList.Add(id);

				var text = string.Empty;

				if(args != null && args.Length > 0) {

					for(int i = 0, ie = args.Length; i < ie; i++) {

						if(args[i] == null) {
							
							text += i == 0 ? string.Empty : Split;
							
						} else if(i == 0) {
	
							text += args[i].ToString();
	
						} else {
						
							text += Split + args[i].ToString();
							
						}
					}
				}
				
				argsList.Add(text);

				return argsList.ToArray();
			}
			

			/// <summary>
			/// Converts to objectarray.
			/// </summary>
			/// <returns>
			/// The objectarray.
			/// </returns>
			/// <param name='iconId'>
			/// Icon identifier.
			/// </param>
			/// <param name='title'>
			/// Title.
			/// </param>
			/// <param name='message'>
			/// Message.
			/// </param>
			/// <param name='positiveText'>
			/// Positive text.
			/// </param>
			/// <param name='positiveGameObject'>
			/// Positive game object.
			/// </param>
			/// <param name='positiveMethod'>
			/// Positive method.
			/// </param>
			/// <param name='positiveValue'>
			/// Positive value.
			/// </param>
			/// <param name='neutralText'>
			/// Neutral text.
			/// </param>
			/// <param name='neutralGameObject'>
			/// Neutral game object.
			/// </param>
			/// <param name='neutralMethod'>
			/// Neutral method.
			/// </param>
			/// <param name='neutralValue'>
			/// Neutral value.
			/// </param>
			/// <param name='negativeText'>
			/// Negative text.
			/// </param>
			/// <param name='negativeGameObject'>
			/// Negative game object.
			/// </param>
			/// <param name='negativeMethod'>
			/// Negative method.
			/// </param>
			/// <param name='negativeValue'>
			/// Negative value.
			/// </param>
			private object[] ToObjectArray(int iconId, string title, string message, string positiveText, string positiveGameObject, string positiveMethod, string positiveValue,
				string neutralText, string neutralGameObject, string neutralMethod, string neutralValue, string negativeText, string negativeGameObject, string negativeMethod, string negativeValue)
			{
				// Fifteen values go in a fixed order: icon id, title and message, then text,
				// object name, method and value for the positive, neutral and negative buttons in
				// turn. Call passes them to Java by position, so any reordering here shifts every
				// dialog field.
				return new List<object>()
				{
					iconId,
					title, 
					message,
					positiveText, 
					positiveGameObject,
					positiveMethod, 
					positiveValue, 
					neutralText, 
					neutralGameObject,
					neutralMethod, 
					neutralValue, 
					negativeText,
					negativeGameObject, 
					negativeMethod, 
					negativeValue
				}.ToArray();
			}
		}
		
		/// <summary>
		/// Mediation.
		/// </summary>
		public class Mediation : AdAndroidJavaObject {

			/// <summary>
			/// Initializes a new instance of the <see cref="Mediation"/> class.
			/// </summary>
			public Mediation(AdType adType) : base(adType) {
				
			}
			
			/// <summary>
			/// Gets or sets the type of the banner.
			/// </summary>
			/// <value>
			/// The type of the banner.
			/// </value>
			protected override string Banner { 
				
				get {
					// This must equal the Java class name exactly as spelled, because it is
					// appended to PackageName.
					return "MediationBunnerManager";
				}

			}

			/// <summary>
			/// Gets or sets the type of the interstitial.
			/// </summary>
			/// <value>
			/// The type of the interstitial.
			/// </value>
			protected override string Interstitial {
					
				get { 
					
					return "MediationInterstitialManager"; 
					
				}
					
			}

			/// <summary>
			/// Loads the banner.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='square'>
			/// Square.
			/// </param>
			public override void LoadBanner(GameObject manager, Square square) {
				
				// Without loaded ad information nothing is sent to Java, so no load result comes
				// from this path.
				if(AdManager.AdInfomationData == null) {
					
					return;
					
				}
				
				LoadBanner(
				
					manager, 
					
					square,
					
					AdManager.AdInfomationData.mediation.banner.adUnitId
					
				);
			}

			/// <summary>
			/// Loads the interstitial.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='show'>
			/// Show.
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
			public override void LoadInterstitial(GameObject manager, bool show, bool progress, float limit, float timeOut) {
				
				if(AdManager.AdInfomationData == null) {
					
					return;
					
				}
				
				LoadInterstitial(
				
					manager, 
					
					show,
					
					progress,
					
					limit,
					
					timeOut,
					
					AdManager.AdInfomationData.mediation.interstitial.adUnitId
					
				);
			}
		}

		/// <summary>
		/// Ad mob.
		/// </summary>
		public class AdMob : AdAndroidJavaObject {
			
			/// <summary>
			/// Initializes a new instance of the <see cref="AdMob"/> class.
			/// </summary>
			public AdMob(AdType adType) : base(adType) {
				
			}

			/// <summary>
			/// Gets or sets the type of the interstitial.
			/// </summary>
			/// <value>
			/// The type of the interstitial.
			/// </value>
			protected override string Interstitial {
					
				get { 
					
					return "AdMobInterstitial"; 
					
				}
					
			}
			
			/// <summary>
			/// Gets or sets the type of the dialog.
			/// </summary>
			/// <value>
			/// The type of the dialog.
			/// </value>
			protected override string Dialog {
				
				get {
					
					return "AdMobDialog";
					
				}
				
			}

			/// <summary>
			/// Loads the interstitial.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='show'>
			/// Show.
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
			public override void LoadInterstitial(GameObject manager, bool show, bool progress, float limit, float timeOut) {
				
				if(AdManager.AdInfomationData == null) {
					
					return;
					
				}
				
				LoadInterstitial(
				
					manager, 
					
					show,
					
					progress,
					
					limit,
					
					timeOut,
					
					AdManager.AdInfomationData.adMob.interstitial.adUnitId
					
				);
			}
			
			/// <summary>
			/// Loads the dialog.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			public override void LoadDialog(GameObject manager) {
				
				if(AdManager.AdInfomationData == null) {
					
					return;
					
				}
				
				// AdMob's dialog sends adUnitId and size joined as "unitId_size".
				LoadDialog(
					
					manager,
					
					AdManager.AdInfomationData.adMob.dialog.adUnitId,
					
					AdManager.AdInfomationData.adMob.dialog.size
					
				);
				
			}
		}
		
		/// <summary>
		/// Nend.
		/// </summary>
		public class Nend : AdAndroidJavaObject {
			
			/// <summary>
			/// Initializes a new instance of the <see cref="Nend"/> class.
			/// </summary>
			public Nend(AdType adType) : base(adType) {
				
			}
			
			/// <summary>
			/// Gets or sets the type of the interstitial.
			/// </summary>
			/// <value>
			/// The type of the interstitial.
			/// </value>
			protected override string Interstitial {
					
				get { 
					
					return "NendInterstitial"; 
					
				}
					
			}
			
			/// <summary>
			/// Gets or sets the type of the icon.
			/// </summary>
			/// <value>
			/// The type of the icon.
			/// </value>
			protected override string Icon {
				
				get {
					
					return "NendIcon";
					
				}
				
			}
			
			/// <summary>
			/// Gets or sets the type of the dialog.
			/// </summary>
			/// <value>
			/// The type of the dialog.
			/// </value>
			protected override string Dialog {
				
				get {
					
					return "NendDialog";
					
				}
				
			}

			/// <summary>
			/// Loads the interstitial.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='show'>
			/// Show.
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
			public override void LoadInterstitial(GameObject manager, bool show, bool progress, float limit, float timeOut) {
				
				if(AdManager.AdInfomationData == null) {
					
					return;
					
				}
				
				// A null part leaves its slot empty; for example, a missing spotID gives "_key".
				LoadInterstitial(
				
					manager, 
					
					show,
					
					progress,
					
					limit,
					
					timeOut,
					
					AdManager.AdInfomationData.nend.interstitial.spotID,
					
					AdManager.AdInfomationData.nend.interstitial.apiKey
					
				);
			}

			/// <summary>
			/// Loads the icon.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='square'>
			/// Square.
			/// </param>
			public override void LoadIcon(GameObject manager, Square square) {
				
				if(AdManager.AdInfomationData == null) {
					
					return;
					
				}
				
				LoadIcon(
					
					manager,
					
					square,
					
					AdManager.AdInfomationData.nend.icon.spotID,
					
					AdManager.AdInfomationData.nend.icon.apiKey
					
				);
			}
			
			/// <summary>
			/// Loads the dialog.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			public override void LoadDialog(GameObject manager) {
				
				if(AdManager.AdInfomationData == null) {
					
					return;
					
				}
				
				LoadDialog(
					
					manager,
					
					AdManager.AdInfomationData.nend.dialog.spotID,
					
					AdManager.AdInfomationData.nend.dialog.apiKey
					
				);
			}
		}
		
		/// <summary>
		/// Aster.
		/// </summary>
		public class Aster : AdAndroidJavaObject {
			
			/// <summary>
			/// Initializes a new instance of the <see cref="Aster"/> class.
			/// </summary>
			public Aster(AdType adType) : base(adType) {
				
			}
			
			/// <summary>
			/// Gets or sets the type of the icon.
			/// </summary>
			/// <value>
			/// The type of the icon.
			/// </value>
			protected override string Icon {
				
				get {
					
					return "AsterIcon";
					
				}
				
			}
			
			/// <summary>
			/// Loads the icon.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='square'>
			/// Square.
			/// </param>
			public override void LoadIcon(GameObject manager, Square square) {
				
				if(AdManager.AdInfomationData == null) {
					
					return;
					
				}
				
				LoadIcon(
					
					manager,
					
					square,
					
					AdManager.AdInfomationData.aster.icon.mediaCode
					
				);
			}
		}
		
		/// <summary>
		/// Game feat.
		/// </summary>
		public class GameFeat : AdAndroidJavaObject {
			
			/// <summary>
			/// Initializes a new instance of the <see cref="GameFeat"/> class.
			/// </summary>
			public GameFeat(AdType adType) : base(adType) {
				
			}
			
			/// <summary>
			/// Gets or sets the type of the interstitial.
			/// </summary>
			/// <value>
			/// The type of the interstitial.
			/// </value>
			protected override string Interstitial {
					
				get { 
					
					return "GameFeatInterstitial"; 
					
				}
					
			}
			
			/// <summary>
			/// Gets or sets the type of the icon.
			/// </summary>
			/// <value>
			/// The type of the icon.
			/// </value>
			protected override string Icon {
				
				get {
					
					return "GameFeatIcon";
					
				}
				
			}
			
			/// <summary>
			/// Loads the interstitial.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='show'>
			/// Show.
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
			public override void LoadInterstitial(GameObject manager, bool show, bool progress, float limit, float timeOut) {
				
				if(AdManager.AdInfomationData == null) {
					
					return;
					
				}
				
				// Passing null makes the extras array itself null, so the trailing value is an
				// empty string.
				LoadInterstitial(
				
					manager, 
					
					show,
					
					progress,
					
					limit,
					
					timeOut,
					
					null
					
				);
			}
			
			/// <summary>
			/// Loads the icon.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='square'>
			/// Square.
			/// </param>
			public override void LoadIcon(GameObject manager, Square square) {
				
				if(AdManager.AdInfomationData == null) {
					
					return;
					
				}
				
				LoadIcon(
					
					manager,
					
					square,
					
					AdManager.AdInfomationData.gameFeat.icon.span
					
				);
			}
		}

		/// <summary>
		/// Direct tap.
		/// </summary>
		public class DirectTap : AdAndroidJavaObject {
			
			/// <summary>
			/// Initializes a new instance of the <see cref="DirectTap"/> class.
			/// </summary>
			public DirectTap(AdType adType) : base(adType) {
				
			}
			
			/// <summary>
			/// Gets or sets the type of the icon.
			/// </summary>
			/// <value>
			/// The type of the icon.
			/// </value>
			protected override string Icon {
				
				get {
					
					return "DirectTapIcon";
					
				}
				
			}
			
			/// <summary>
			/// Loads the icon.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='square'>
			/// Square.
			/// </param>
			public override void LoadIcon(GameObject manager, Square square) {
				
				if(AdManager.AdInfomationData == null) {
					
					return;
					
				}
				
				LoadIcon(
					
					manager,
					
					square,
					
					AdManager.AdInfomationData.directTap.icon.appCode
					
				);
			}
		}
		
		/// <summary>
		/// ObveZa.
		/// </summary>
		public class ObveZa : AdAndroidJavaObject {
			
			/// <summary>
			/// Initializes a new instance of the <see cref="ObveZa"/> class.
			/// </summary>
			public ObveZa(AdType adType) : base(adType) {
				
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="ObveZa"/> class.
			/// </summary>
			public ObveZa(AdType adType, string url) : base(adType) {

				// Only this constructor sets Url. With the one-argument constructor, Url stays
				// null and the interstitial load sends an empty trailing value.
				Url = url;
							
			}

			/// <summary>
			/// Gets or sets the type of the interstitial.
			/// </summary>
			/// <value>
			/// The type of the interstitial.
			/// </value>
			protected override string Interstitial {
					
				get { 
					
					return "ObveZaInterstitial"; 
					
				}
					
			}
			
			/// <summary>
			/// Gets or sets the type of the dialog.
			/// </summary>
			/// <value>
			/// The type of the dialog.
			/// </value>
			protected override string Dialog {
				
				get {
					
					// This resolves to com.obveza.ad.AdDialogNormal, which does not carry the
					// provider prefix.
					return "AdDialogNormal";
					
				}
				
			}
			
			/// <summary>
			/// Gets the URL.
			/// </summary>
			/// <value>
			/// The URL.
			/// </value>
			protected string Url { get; private set; }

			/// <summary>
			/// Loads the interstitial.
			/// </summary>
			/// <param name='manager'>
			/// Manager.
			/// </param>
			/// <param name='show'>
			/// Show.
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
			public override void LoadInterstitial(GameObject manager, bool show, bool progress, float limit, float timeOut) {

				// Unlike the other providers, this load does not depend on AdInfomationData,
				// because the Url is supplied by the constructor.
				LoadInterstitial(

					manager, 
					
					show,
					
					progress,
					
					limit,
					
					timeOut,
					
					Url

				);
			}
		}

		/// <summary>
		/// Appli Promotion.
		/// </summary>
		public class AppliPromotion : AdAndroidJavaObject {

			/// <summary>
			/// Initializes a new instance of the <see cref="AppliPromotion"/> class.
			/// </summary>
			public AppliPromotion(AdType adType) : base(adType) {
				
			}

			/// <summary>
			/// Shows the interstitial.
			/// </summary>
			public override void ShowInterstitial() {
				
				// This provider never uses the Java object. Its load methods are the base no-ops,
				// and showing goes through APUnityPlugin instead.
				if(AdManager.AdInfomationData == null) {
					
					return;
					
				}

				var apSetting = new APUnityPluginSetting();
			
				apSetting.setParam(APUnityPluginSetting.isClose, true);
				
				apSetting.setParam(APUnityPluginSetting.AndroidAppKey, AdManager.AdInfomationData.appliPromotion.interstitial.androidAppKey);
			
				APUnityPlugin.ShowAppliPromotionWall(apSetting);				

			}
		}
		#endregion
	}
}
