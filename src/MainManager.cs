/*
 * Acts as the single persistent game coordinator. On start it resumes timers from the saved logout
 * time, reports user status and login history to a web API, and loads ad flags and server-driven
 * incentive dialogs; each frame it advances play time, chance-point regeneration and the stage
 * play-lock countdown. Most state lives in SaveData.instance.data, which the methods read and
 * write directly. Pausing saves the session and schedules a local notification, while resuming
 * restarts the session clock, credits chance points for the time away and cancels notifications.
 * Web calls go through JsonManager.Create and report back through success and failure callbacks,
 * which clear the send flags that ApplicationQuit waits on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ObveZa.MonoBehaviour.WWW.Json;
using ObveZa.MonoBehaviour;
using Cross;
using Cross.Android;

public class MainManager : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs key for the general language, holding languageJapanese (0) or languageEnglish
	/// (1); PlayerPrefs.GetInt returns 0 for a missing key, so an unset key reads as Japanese.
	/// </summary>
	public static readonly string settingLanguageKey = "Setting_Language_Key";
	/// <summary>
	/// PlayerPrefs key for the button language, checked separately by the sprite-swap methods and
	/// by GetLanguageIsJapanese(true).
	/// </summary>
	public static readonly string settingButtonLanguageKey = "Setting_Language_Button_Key";
	/// <summary>
	/// These two values also serve as row indices into spriteTable, where row 0 holds the plain
	/// sprite names and row 1 the _jp names.
	/// </summary>
	public static readonly int languageJapanese = 0;
	public static readonly int languageEnglish = 1;

	/// <summary>
	/// Set by the first MainManager to wake; any later copy destroys itself in InitInstance.
	/// </summary>
	public static MainManager instance
	{
		get;
		private set;
	}

	private void Awake ()
	{
		InitInstance ();
	}

	// Use this for initialization
	void Start ()
	{
		// InitChancePoint and InitStagePlayLockTimer read logoutTime, which SaveUserLogin stored
		// on the previous pause or quit, so they must run before anything saves it again.
		InitBGM ();
		InitChancePoint ();
		InitPlayTime ();
		InitUserStatus ();
		InitStagePlayLockTimer ();
		InitAdvertisement ();
		InitFirstLogin ();
		InitUserLogin ();
		// InitFirstLogin above reads loginTotal before this increment, so it sees the count from
		// earlier launches.
		SaveData.instance.data.loginTotal++;
		// Captures the original button positions before the first dialog response can move them.
		InitInformationDailog ();
		// Requests the version-check dialog first; when it is not shown, CheckLatestVersion chains
		// to the title rating dialog.
		OpenInformationDialog ((int)IncentiveParamsType.TitleVerCheck);
	}

	// Update is called once per frame
	void Update ()
	{
		UpdatePlayTime ();
		UpdateChancePoint ();
		UpdateStagePlayLockTimer ();
	}

	void LateUpdate ()
	{

	}

	void FixedUpdate ()
	{

	}

	void OnDestroy ()
	{
	
	}

	void OnEnable ()
	{

	}

	void OnDisable ()
	{

	}

	void OnApplicationPause (bool pause)
	{
		// Pausing closes the session by saving play time and logoutTime and scheduling the
		// full-recovery notification. Resuming restarts the session clock, credits chance points
		// for the time away using that logoutTime, and cancels all notifications.
		if (pause) {
			SaveUserStatus ();
			SaveUserLogin ();
			SetNotification ();
		} else {
			InitUserLogin ();
			InitPlayTime ();
			InitChancePoint ();
			InitNotification ();
		}
	}

	void OnApplicationFocus (bool focus)
	{
	}

	void OnApplicationQuit ()
	{
	}

	void InitInstance ()
	{
		// A duplicate is hidden at once and destroyed, so only the first instance keeps running
		// Update.
		if (instance != null) {
			gameObject.SetActive (false);
			Destroy (gameObject);
			return;
		}
		instance = this;
	}

	void InitBGM ()
	{
		// bgm is static, so the last MainManager to run Start owns it; playback starts only when
		// the saved mute flag is off.
		bgm = gameObject.GetComponent<AudioSource> ();
		if (!SaveData.instance.data.muteFlag) {
			bgm.Play ();
		}
	}

	/// <summary>
	/// Saves and reports the session, then quits only after both web requests have called back.
	/// </summary>
	public void ApplicationQuit ()
	{
		SaveUserStatus ();
		SaveUserLogin ();
		SetNotification ();
		StartCoroutine (Wait ());
	}

	public IEnumerator Wait ()
	{
		// Both the success and the failure handlers clear these flags, so either outcome ends the
		// wait.
		while (sendUserStatus || sendUserLogin) {
			yield return null;
		}
		
		Application.Quit ();
	}

	private void InitChancePoint ()
	{
		// The tick difference is divided by TicksPerSecond with integer division, so only whole
		// seconds offline are subtracted.
		SaveData.instance.data.addChanceTimer -= (DateTime.Now.Ticks - SaveData.instance.data.logoutTime) / TimeSpan.TicksPerSecond;
		// Each full period consumed while away adds one point, up to chanceMax. Example: timer
		// 100, 350 s away, addChanceTime 300, points 3 of 5. The timer becomes -250, one point is
		// added and the timer becomes 50, ending with 4 points. Reaching the cap resets the timer
		// to a full period.
		while (SaveData.instance.data.addChanceTimer < 0.0f) {
			if (SaveData.instance.data.chancePoint < SaveData.instance.data.chanceMax) {
				SaveData.instance.data.chancePoint++;
				SaveData.instance.data.addChanceTimer += SaveData.instance.addChanceTime;
			} else {
				SaveData.instance.data.addChanceTimer = SaveData.instance.addChanceTime;
				break;
			}
		}
	}

	private void UpdateChancePoint ()
	{
		// The countdown runs only below the cap. At the cap the timer is held at a full period, so
		// the next point takes a whole period once one is spent.
		if (SaveData.instance.data.chancePoint < SaveData.instance.data.chanceMax) {
			SaveData.instance.data.addChanceTimer -= Time.deltaTime;
			if (SaveData.instance.data.addChanceTimer < 0.0f) {
				SaveData.instance.data.chancePoint++;
				SaveData.instance.data.addChanceTimer = SaveData.instance.addChanceTime;
			}
		} else {
			SaveData.instance.data.addChanceTimer = SaveData.instance.addChanceTime;
		}
	}

	/// <summary>
	/// playTimeTotal starts from the saved total, which SaveUserLogin has already increased, and
	/// then grows by frame time.
	/// </summary>
	private void InitPlayTime ()
	{
		playTimeTotal = SaveData.instance.data.playTime;
	}

	private void UpdatePlayTime ()
	{
		playTimeTotal += Time.deltaTime;
	}

	/// <summary>
	/// Runs JSON operations one at a time. Its own finish callback is appended to both callback
	/// lists, and an operation starts only if it is the sole entry; otherwise it waits for
	/// JsonOperationFinish.
	/// </summary>
	private void AddJsonOperation (JsonOperation operation)
	{
		if (operation.success == null) {
			operation.success = new List<Action> ();
		}
		if (operation.failure == null) {
			operation.failure = new List<Action> ();
		}
		operation.success.Add (JsonOperationFinish);
		operation.failure.Add (JsonOperationFinish);
		operationList.Add (operation);
		if (operationList.Count == 1) {
			operationList [0].Start ();
		}
	}

	private void JsonOperationFinish ()
	{
		// The head is always the running operation; removing it and starting the new head keeps
		// the queue moving whether the request succeeded or failed.
		operationList.Remove (operationList [0]);
		if (operationList.Count > 0) {
			operationList [0].Start ();
		}
	}

	public static AudioSource bgm;		//BGM
	private UserStatus userStatus = null;
	private JsonOperation userStatusOperation = null;
	/// <summary>
	/// True while an updateUserStatus request is pending; Wait polls it.
	/// </summary>
	private bool sendUserStatus = false;
	/// <summary>
	/// Null until LoadAdvertisementFlagSuccess stores the parsed response; while it is null,
	/// GetAdFlag returns null.
	/// </summary>
	public AdList adList = null;		//全広告表示フラグをAPIから取得
	private JsonOperation adStatusOperation = null;
	private AndroidBackButton androidBackButton;
	[HideInInspector]
	public string backButtonNeutralUrl = null;
	public List<CallMethod> initTitleCallMethodList = null;		//広告取得完了後、TitleManagerのInit呼び出し
	/// <summary>
	/// Set only after the queued title init callbacks have been sent.
	/// </summary>
	public bool loadAdvertisementSuccessFlag = false;

	//最初にゲームで接続した時にログインIDを作成する。（状態０）
	private JsonOperation firstLoginOperation = null;

	//2回目以降のログイン毎に状態１で記録を保存。
	private JsonOperation userLoginOperation = null;
	/// <summary>
	/// True from SaveUserLogin until its success or failure callback runs.
	/// </summary>
	private bool sendUserLogin = false;
	

	//起動時にユーザステータス情報を保存
	
	
	public void InitUserStatus ()
	{
		SaveUserStatus ();
	}
	
	private void SaveUserStatus ()
	{
		// Debug users send nothing, so sendUserStatus stays false and Wait is not held up.
		if (WorldManager.debugUser) {
			return;
		}
		// Reports the cleared-stage count, saved play time, difficult-stage count and total stars
		// as the four user_state values.
		userStatusOperation = JsonManager.Create ("https://api.example/bubble6web/rest/user/updateUserStatus",
				SaveUserStatusFinish,
				SaveUserStatusFailure,
				"device_id", Global.deviceId,
				"country_code", Global.country,
				"user_name", SaveData.instance.data.userName,
				"user_state01", SaveData.instance.data.stageStars.Count.ToString (),
				"user_state02", SaveData.instance.data.playTime.ToString (),
				"user_state03", SaveData.instance.stageStarsData.difficult.Count.ToString (),
				"user_state04", WorldManager.getStageStarsNumAll ().ToString (),
				"app_ver", "2");
		userStatusOperation.Start ();
		sendUserStatus = true;
	}

	private void SaveUserStatusFinish ()
	{
		// Server-issued ids are adopted only while no deviceId is stored locally; after that the
		// local value is kept and Global.deviceId follows it.
		if (string.IsNullOrEmpty (SaveData.instance.data.deviceId) && userStatusOperation.GetJson<UserStatus>() != null) {
			SaveData.instance.data.user_id = userStatusOperation.GetJson<UserStatus> ().user_id;
			SaveData.instance.data.deviceId = userStatusOperation.GetJson<UserStatus> ().deviceId;
			Global.deviceId = SaveData.instance.data.deviceId;
			SaveData.instance.Save ();
		}
		sendUserStatus = false;
	}

	private void SaveUserStatusFailure ()
	{
		sendUserStatus = false;
	}
	
	/// <summary>
	/// The ad-flag request is sent only at start. A failure is just logged, so adList stays null
	/// and loadAdvertisementSuccessFlag stays false.
	/// </summary>
	private void InitAdvertisement ()
	{
		adStatusOperation = JsonManager.Create ("https://api.example/bubble6web/rest/user/loadAdStatus",
				LoadAdvertisementFlagSuccess,
				LoadAdvertisementFlagFailure,
				"device_id", Global.deviceId,
				"country_code", Global.country);
		adStatusOperation.Start ();
		androidBackButton = Singleton<AndroidManager>.Instance.GetComponent<AndroidBackButton> ();
	}

	void LoadAdvertisementFlagSuccess ()
	{
		adList = adStatusOperation.GetJson<AdList> ();
		AdList.Ad ad = GetAdFlag ((int)AdType.MoreGame);
		if (ad != null) {
			// moreUrl keeps its default unless a MoreGame ad entry exists.
			moreUrl = ad.string02;
		}

		// Every registered title init callback is sent once, after adList is set, so they can read
		// the ad flags.
		for (int i = 0; i < initTitleCallMethodList.Count; i++) {
			initTitleCallMethodList [i].Send ();
		}
		loadAdvertisementSuccessFlag = true;
		
	}

	/// <summary>
	/// Linear search by ad id that returns the first match, or null when flags are not loaded or no
	/// entry has that id.
	/// </summary>
	public AdList.Ad GetAdFlag (int id)
	{
		if (adList != null) {
			for (int i = 0; i < adList.adList.Length; i++) {
				if (adList.adList [i].id == id) {
					return adList.adList [i];
				}
			}
		}
		return null;
	}
	
	void LoadAdvertisementFlagFailure ()
	{
		Debug.Log ("LoadAdvertisementFlagFailure");
		adStatusOperation.DebugLog ();
	}
	
	void AndroidBackButtonNeutral ()
	{
		Application.OpenURL (backButtonNeutralUrl);
	}

	//最初にゲームで接続した時にログインID作成
	private void InitFirstLogin ()
	{
		// Sends the UserLogIn action only when loginTotal is exactly 1; this call takes no
		// callbacks and sets no send flag.
		if (SaveData.instance.data.loginTotal == 1) {

			firstLoginOperation = JsonManager.Create ("https://api.example/bubble6web/rest/history/insertUserAction", 
				"device_id", Global.deviceId,
				"action_category", ((int)HistoryActionTypes.UserLogIn).ToString ());
			firstLoginOperation.Start ();
		}
	}

	public int startTime {
		get;
		private set;
	}

	/// <summary>
	/// Whole seconds since app start at the beginning of this session, reset on every resume.
	/// </summary>
	private void InitUserLogin ()
	{
		startTime = (int)Time.realtimeSinceStartup;
	}

	private void SaveUserLogin ()
	{
		sendUserLogin = true;
		// Adds this session's seconds to the saved play time. Example: startTime 100 and
		// realtimeSinceStartup 460.7 add 360.
		SaveData.instance.data.playTime += ((int)Time.realtimeSinceStartup - startTime);
		// InitChancePoint and InitStagePlayLockTimer subtract from this value on the next start or
		// resume.
		SaveData.instance.data.logoutTime = DateTime.Now.Ticks;
		SaveData.instance.Save ();

		userLoginOperation = JsonManager.Create ("https://api.example/bubble6web/rest/history/insertUserLogin",
				SaveUserLoginSuccess,
				SaveUserLoginFailure,
				"device_id", Global.deviceId,
				"total_playtime", ((int)Time.realtimeSinceStartup - startTime).ToString ());
		userLoginOperation.Start ();
	}

	private void SaveUserLoginSuccess ()
	{
		sendUserLogin = false;
	}

	private void SaveUserLoginFailure ()
	{
		sendUserLogin = false;
	}

	//インセンティブAPIから通知を貰った時に起動するフラグ
	private IncentiveFlag incentiveFlag = null;
	/// <summary>
	/// Holds the response for the dialog being shown; the button handlers read the chosen attribute
	/// from it through attributeIndex.
	/// </summary>
	private JsonOperation incentiveFlagOperation = null;
	private int incentiveDispType;
	
	public MessageWindow informationDialog;
	public UILabel informationDialogTitle;
	public TouchMessage positiveMessage;
	public TouchMessage positiveMessageVerCheck;
	public GameObject informationDialogPositiveObject;
	public GameObject informationDialogNegativeObject;
	public UILabel informationDialogPositiveLabel;
	public UILabel informationDialogNegativeLabel;
	public Vector3 positivePos;
	public Vector3 negativePos;
	private float dialogOpenTimer;
	/// <summary>
	/// Index of the first active attribute in the last incentive response, or -1 when none was
	/// active.
	/// </summary>
	private int attributeIndex = 0;
	
	private void InitInformationDailog ()
	{
		positivePos = informationDialogPositiveObject.transform.localPosition;
		negativePos = informationDialogNegativeObject.transform.localPosition;
	}
	
	/// <summary>
	/// One flag per IncentiveParamsType value, so each type is requested at most once per run.
	/// </summary>
	private bool[] incentiveMessageEndFlags = new bool[(int)IncentiveParamsType.Max];

	/// <summary>
	/// dispType must lie in 0 to Max-1 because it indexes incentiveMessageEndFlags. The flag is set
	/// before the request is sent, so a failed request is not retried.
	/// </summary>
	public void OpenInformationDialog (int dispType)
	{
		Debug.Log ("OpenInformationDialog");
		if (incentiveMessageEndFlags [dispType]) {
			return;
		}
		incentiveMessageEndFlags [dispType] = true;
		incentiveDispType = dispType;
		
		incentiveFlagOperation = JsonManager.Create ("https://api.example/bubble6web/rest/user/loadIncentiveFlgResource",
			LoadIncentiveFlagSuccess, 
			LoadIncentiveFlagFailure,
			"device_id", Global.deviceId,
			"country_code", Global.country.ToLower (),
			"disp_type", incentiveDispType.ToString ());
		incentiveFlagOperation.Start ();
	}
	
	private void UpdateInformationDialog ()
	{
		if (dialogOpenTimer > 0.0f) {
			dialogOpenTimer -= Time.deltaTime;
			if (dialogOpenTimer <= 0.0f) {
				informationDialog.Open ();
			}
		}
	}
	
	/// <summary>
	/// Picks the first active attribute and opens the dialog only if every filter passes. Each skip
	/// calls CheckLatestVersion, so a skipped version check still leads to the rating request; an
	/// empty response or no active entry returns without it.
	/// </summary>
	void LoadIncentiveFlagSuccess ()
	{
		Debug.Log ("LoadIncentiveFlagSuccess");
		incentiveFlag = incentiveFlagOperation.GetJson<IncentiveFlag> ();
		if (incentiveFlag == null || incentiveFlag.incentive_list == null || incentiveFlag.incentive_list.Length <= 0) {
			return;
		}
		
		attributeIndex = -1;
		for (int i = 0; i < incentiveFlag.incentive_list.Length; i++) {
			if (incentiveFlag.incentive_list [i].activeFlg == 1) {
				attributeIndex = i;
				break;
			}
		}
		
		if (attributeIndex == -1) {
			return;
		}

		IncentiveFlag.Attribute attribute = incentiveFlag.incentive_list [attributeIndex];
		bool verCheck = (attribute.dispType == (int)IncentiveParamsType.TitleVerCheck);

		//表示間隔ユーザー側のプレイ回数（ログイン回数を利用）で管理する
		if (attribute.intervalVolume > 0 && SaveData.instance.data.loginTotal % attribute.intervalVolume != 0) {
			// Example: intervalVolume 3 and loginTotal 7 give remainder 1, so nothing is shown; at
			// logins 6 and 9 it would be. An intervalVolume of 0 or less disables this filter.
			CheckLatestVersion (verCheck);
			return;
		}
		
		//対象情報に前回１回済みで表示済みの場合、表示しない
		if (attribute.isOneTimeOnly == -1) {
			// For isOneTimeOnly -1, an earlier positive or negative answer recorded for this id
			// suppresses the dialog.
			if (SaveData.instance.GetDialogOkIdList (attribute.id)) {
				CheckLatestVersion (verCheck);
				return;
			}
			if (SaveData.instance.GetDialogNoIdList (attribute.id)) {
				CheckLatestVersion (verCheck);
				return;
			}

		}

		//スタート時、タイトル画面で表示されている場合は次のが来るまで定期的にやらない
		if (!verCheck) {
			int incentiveParam = SaveData.instance.incentiveParam;
			// incentiveParam stores one decimal digit per attribute id, at position id-1. Example:
			// id 3 gives value 100, and with incentiveParam 120, 120/100 = 1 and 1 % 10 = 1, so
			// the dialog is skipped. A param below value means that digit is 0.
			int bitIndex = attribute.id - 1;
			int value = 1;
			if (attribute.isOneTimeOnly == -1 && bitIndex >= 0) {
				for (int i = 0; i < bitIndex; i++) {
					value *= 10;
				}
				if (incentiveParam >= value) {
					incentiveParam /= value;
					if (incentiveParam % 10 == 1) {
						CheckLatestVersion (verCheck);
						return;
					}
				}
			}
		}


		if (verCheck) {
			//バージョンチェックは前のバージョンと同じ値で来た場合は表示しない
			if (25 >= attribute.intervalType) {
				// For the version check, intervalType values of 25 or less are not shown.
				CheckLatestVersion (verCheck);
				return;
			}

			//メッセージ処理
			positiveMessage.onClickFlag = false;
			// Only one of the two positive-button handlers reacts to clicks, depending on whether
			// this is the version-check dialog.
			positiveMessageVerCheck.onClickFlag = true;
		} else {
			//全クリステージを超えて表示してしまう場合は何もしない
			if (attribute.intervalType >= SaveData.instance.data.stageStars.Count) {
				// Outside the version check the dialog shows only when stageStars.Count exceeds
				// intervalType; for example, intervalType 10 needs at least 11 entries.
				CheckLatestVersion (verCheck);
				return;
			}

			//メッセージ処理
			positiveMessage.onClickFlag = true;
			positiveMessageVerCheck.onClickFlag = false;
		}
		
		informationDialogTitle.text = attribute.title;
		informationDialog.text = attribute.message;
		// Restores the original button positions, because an earlier dialog may have centred one
		// of them.
		informationDialogPositiveObject.transform.localPosition = positivePos;
		informationDialogNegativeObject.transform.localPosition = negativePos;
		informationDialogPositiveObject.SetActive (true);
		informationDialogNegativeObject.SetActive (true);
		Vector3 pos;
		// With no OK text or a Neutral text code, only the negative button remains and it is
		// centred at x 0; the block below mirrors this for the Positive code.
		if (string.IsNullOrEmpty (attribute.textOk) || attribute.textCode == (int)IncentiveDialogTextCodeType.Neutral) {
			informationDialogPositiveObject.SetActive (false);
			pos = informationDialogNegativeObject.transform.localPosition;
			pos.x = 0.0f;
			informationDialogNegativeObject.transform.localPosition = pos;
		} else {
			informationDialogPositiveLabel.text = attribute.textOk;
		}
		if (string.IsNullOrEmpty (attribute.textNg) || attribute.textCode == (int)IncentiveDialogTextCodeType.Positive) {
			informationDialogNegativeObject.SetActive (false);
			pos = informationDialogPositiveObject.transform.localPosition;
			pos.x = 0.0f;
			informationDialogPositiveObject.transform.localPosition = pos;
		} else {
			informationDialogNegativeLabel.text = attribute.textNg;
		}

		//表示することが条件
		if (!string.IsNullOrEmpty (attribute.textOk) && attribute.textCode != (int)IncentiveDialogTextCodeType.Neutral || 
			!string.IsNullOrEmpty (attribute.textNg) && attribute.textCode != (int)IncentiveDialogTextCodeType.Positive) {
			// Opens only if at least one button survived the checks above; otherwise nothing is
			// shown and nothing is chained.
			informationDialog.Open ();
		}
	}
	
	void LoadIncentiveFlagFailure ()
	{
		Debug.Log ("LoadIncentiveFlagFailure");
	}
	
	/// <summary>
	/// Only the version-check path chains on, requesting the TitleRate dialog; that request is
	/// ignored if TitleRate was already requested in this run.
	/// </summary>
	private void CheckLatestVersion (bool verCheck)
	{
		if (!verCheck) {
			return;
		}
		//バージョンチェック
		OpenInformationDialog ((int)IncentiveParamsType.TitleRate);
	}
	
	private void InformationDialogPositive ()
	{
		// Relies on LoadIncentiveFlagSuccess having set incentiveFlag and a non-negative
		// attributeIndex.
		IncentiveFlag.Attribute attribute = incentiveFlag.incentive_list [attributeIndex];
		if (attribute.isOneTimeOnly == -1) {
			SaveData.instance.SaveDialogOkIdList (attribute.id, true);
		} 
		
		int incentiveParam = SaveData.instance.incentiveParam;
		int bitIndex = attribute.id - 1;
		int value = 1;
		// Sets or advances this id's digit. Example: id 2 gives value 10, and incentiveParam 5 is
		// below 10, so 10 is added and the digit becomes 1. When the param is at least value,
		// value is added only if the digit equals IncentiveFlagParamType.Rate.
		if (bitIndex >= 0) {
			for (int i = 0; i < bitIndex; i++) {
				value *= 10;
			}
			if (incentiveParam >= value) {
				incentiveParam /= value;
				if (incentiveParam % 10 == (int)IncentiveFlagParamType.Rate) {
					SaveData.instance.incentiveParam += value;
				}
			} else {
				SaveData.instance.incentiveParam += value;
			}
		}
		
		//↓インセンティブ付与
		switch (attribute.incentiveType) {
			// The reward is applied after the digit update; other incentive types grant nothing,
			// but the URL still opens.
			case (int)IncentiveType.ContinuePointAdd:
				SaveData.instance.data.continuePoint += attribute.incentiveVolume;
				break;
			case (int)IncentiveType.ChancePointAdd:
				SaveData.instance.data.chancePoint += attribute.incentiveVolume;
				break;
			case (int)IncentiveType.DiamondPointAdd:
				SaveData.instance.data.diamondPoint += attribute.incentiveVolume;
				break;
		}
		Application.OpenURL (attribute.url);
	}
	
	private void InformationDialogNeutral ()
	{
	}
	
	private void InformationDialogNegative ()
	{
		IncentiveFlag.Attribute attribute = incentiveFlag.incentive_list [attributeIndex];
		if (attribute.isOneTimeOnly == -1) {
			// A negative answer is recorded only for one-time attributes, and no incentiveParam
			// digit changes.
			SaveData.instance.SaveDialogNoIdList (attribute.id);
		}
	}




	//ローカルで保存しているフラグによって起動するフラグ
	private const long PlayNowTime = 259200000;
	private const long MorePlayNowTime = 604800000;
	/// <summary>
	/// Index 0 holds the Japanese text and index 1 the English text of the full-recovery
	/// notification.
	/// </summary>
	private readonly Notification.Parameter[] Parameters = {
		new Notification.Parameter (
						(int)NotificationIdType.PowerUp,
						"体力が全回復しました。", 
						"バブルバニー",
						"体力が全回復しました。", 
						0),
		new Notification.Parameter (
						(int)NotificationIdType.PowerUp,
						"Life was all recovered.", 
						"BubbleBunny",
						"Life was all recovered.", 
						0),
	};
	
	
	private void SetNotification ()
	{
		if (Parameters == null && Parameters.Length <= 0) {
			return;
		}
		
		Notification.Parameter parameter = Parameters [(int)NotificationIdType.PowerUp];
		// GetLanguageIsJapanese(false) reads the general language key, so the English entry is
		// used whenever that key is not 0.
		if (!instance.GetLanguageIsJapanese (false) && Parameters.Length >= 1) {
			parameter = Parameters [languageEnglish];
		}
		// Scheduled only when notifications are not switched off and chance points are below the
		// cap.
		if (parameter != null && !SaveData.instance.data.notificationFlag && SaveData.instance.data.chancePoint < SaveData.instance.data.chanceMax) {
			
			// Milliseconds until full: the points remaining beyond the one in progress times the
			// period, plus the current timer. Example: max 5, points 3, period 300 and timer 120
			// give (1*300+120)*1000 = 420000.
			long when = (long)((SaveData.instance.data.chanceMax - SaveData.instance.data.chancePoint - 1) * SaveData.instance.addChanceTime + SaveData.instance.data.addChanceTimer) * 1000;

			//体力全回復
			Cross.Android.Notification.SetNotificationSchedule (parameter.id, 
													parameter.ticker, 
													parameter.title, 
													parameter.text, 
													when);
		}
		
		
		// The blocks below read entries 2 to 5 and run only when the array holds more than two,
		// and then more than four, entries.
		if (Parameters.Length <= 2) {
			return;
		}
		parameter = Parameters [2];
		
		if (!instance.GetLanguageIsJapanese (false) && Parameters.Length >= 3) {
			parameter = Parameters [3];
		}
		if (parameter != null && !SaveData.instance.data.notificationFlag) {
			Cross.Android.Notification.SetNotificationSchedule (parameter.id, 
													parameter.ticker, 
													parameter.title, 
													parameter.text, 
													parameter.when, 
													parameter.time);

		}
		
		if (Parameters.Length <= 4) {
			return;
		}
		parameter = Parameters [4];
		if (!instance.GetLanguageIsJapanese (false) && Parameters.Length >= 5) {
			parameter = Parameters [5];
		}
		if (parameter != null && !SaveData.instance.data.notificationFlag) {
			Cross.Android.Notification.SetNotificationSchedule (parameter.id, 
													parameter.ticker, 
													parameter.title, 
													parameter.text, 
													parameter.when, 
													parameter.time);

		}
	}
	
	//とにかくキャンセル
	private void InitNotification ()
	{
		//全キャンセル
		Cross.Android.Notification.CancelNotificationAll ();

		//IDを昇順にチェック
		for (int i = 0, l = Parameters.Length; i < l; i++) {
			// After the global cancel, schedules with ids 0 to Parameters.Length-1 are also
			// cancelled one by one.
			Cross.Android.Notification.CancelNotificationSchedule (i);
		}
	}


	/// <summary>
	/// Each column pairs a plain name in row 0 with its _jp name in row 1; the swap methods rename
	/// a sprite by finding its column.
	/// </summary>
	private readonly string[,] spriteTable = { 
		{ //スプライト一覧
			"back_2", "back", "diamond_shop", "logo_1", 
			"logo_2", "logo_4", "logo_13", "logo_14", 
			"logo_15", "logo_19", "logo_20", "logo_21",
			"logo_24", "logo_28", "logo_29", "logo_30", 
			"logo_31", "menu_help_2", "menu", "menu_shop",
			"next", "prev", "setting", "shop_2", "sound", "sound_off", 
			"ranking", "record", "recovery"
		},
		{ //日本語スプライト一覧
			"back_2_jp", "back_jp", "diamond_shop_jp", "logo_1_jp", 
			"logo_2_jp", "logo_4_jp", "logo_13_jp", "logo_14_jp", 
			"logo_15_jp", "logo_19_jp", "logo_20_jp", "logo_21_jp",
			"logo_24_jp", "logo_28_jp", "logo_29_jp", "logo_30_jp", 
			"logo_31_jp", "menu_help_2_jp", "menu_jp", "menu_shop_jp",
			"next_jp", "prev_jp", "setting_jp", "shop_2_jp", "sound_jp", "sound_off_jp", 
			"ranking_jp", "record_jp", "recovery_jp"
		}
	};

	/// <summary>
	/// Same layout as spriteTable; the swap methods here read only spriteTable.
	/// </summary>
	private readonly string[,] spriteButtonTable = { 
		{ //ボタンスプライト一覧
			"back_2", "back", "diamond_shop", "logo_1", 
			"logo_2", "logo_4", "logo_13", "logo_14", 
			"logo_15", "logo_19", "logo_20", "logo_21",
			"logo_24", "logo_28", "logo_29", "logo_30", 
			"logo_31", "menu_help_2", "menu", "menu_shop",
			"next", "prev", "setting", "shop_2", "sound", "sound_off", 
			"ranking", "record", "recovery"
		},
		{ //日本語ボタンスプライト一覧
			"back_2_jp", "back_jp", "diamond_shop_jp", "logo_1_jp", 
			"logo_2_jp", "logo_4_jp", "logo_13_jp", "logo_14_jp", 
			"logo_15_jp", "logo_19_jp", "logo_20_jp", "logo_21_jp",
			"logo_24_jp", "logo_28_jp", "logo_29_jp", "logo_30_jp", 
			"logo_31_jp", "menu_help_2_jp", "menu_jp", "menu_shop_jp",
			"next_jp", "prev_jp", "setting_jp", "shop_2_jp", "sound_jp", "sound_off_jp", 
			"ranking_jp", "record_jp", "recovery_jp"
		}
	};

	/// <summary>
	/// First stores defaults for missing keys: the general language comes from Global.country ("JP"
	/// gives Japanese, anything else English), and the button key defaults to English.
	/// </summary>
	public void AllSpriteTranslationJapanese (){
		//キーがセットされていない場合は、判定で作成
		if (!PlayerPrefs.HasKey (settingLanguageKey)) {
			if (Global.country == "JP") {
				PlayerPrefs.SetInt (settingLanguageKey, languageJapanese);
			} else {
				PlayerPrefs.SetInt (settingLanguageKey, languageEnglish);
			}
		}

		//語学設定がnullの場合、英語をセット
		if (!PlayerPrefs.HasKey (settingButtonLanguageKey)) {
			PlayerPrefs.SetInt (settingButtonLanguageKey, languageEnglish);
		}
			//語学変更の場合 | どちらかが当てはまれば、日本語設定
		if (PlayerPrefs.GetInt (settingLanguageKey) == languageJapanese && PlayerPrefs.GetInt (settingButtonLanguageKey) == languageJapanese ||
				PlayerPrefs.GetInt (settingButtonLanguageKey) == languageJapanese){
			// The condition reduces to the button key being Japanese.
			// FindObjectsOfTypeIncludingAssets also returns UISprite assets, and each sprite named
			// in row 0 is renamed to the row 1 name in the same column.
			UISprite[] sprites = UnityEngine.Object.FindObjectsOfTypeIncludingAssets (typeof(UISprite)) as UISprite[];

			for (int i = 0; i < sprites.Length; i++) {
				for (int j = 0; j < spriteTable.GetLength(1); j++) {
					if (sprites [i].spriteName == spriteTable [languageJapanese, j]) {
						sprites [i].spriteName = spriteTable [languageEnglish, j];
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Unlike the Japanese variant, this does not create the button key, so a missing key reads as
	/// 0 and no sprite is renamed. Only a button key equal to languageEnglish makes the condition
	/// true, and then row 1 names map back to row 0.
	/// </summary>
	public void AllSpriteTranslationEnglish (){
		if (!PlayerPrefs.HasKey (settingLanguageKey)) {
			if (Global.country == "JP") {
				PlayerPrefs.SetInt (settingLanguageKey, languageJapanese);
			} else {
				PlayerPrefs.SetInt (settingLanguageKey, languageEnglish);
			}
		}

		//どちらかが当てはまれば、英語設定
		if (PlayerPrefs.GetInt (settingLanguageKey) == languageEnglish && PlayerPrefs.GetInt (settingButtonLanguageKey) == languageEnglish ||
				PlayerPrefs.GetInt (settingButtonLanguageKey) == languageEnglish){
			UISprite[] sprites = UnityEngine.Object.FindObjectsOfTypeIncludingAssets (typeof(UISprite)) as UISprite[];

			for (int i = 0; i < sprites.Length; i++) {
				for (int j = 0; j < spriteTable.GetLength(1); j++) {
					if (sprites [i].spriteName == spriteTable [languageEnglish, j]) {
						sprites [i].spriteName = spriteTable [languageJapanese, j];
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// With buttonCheckFlag set, the button key is tested; otherwise the general key is. A missing
	/// key reads as 0 and so counts as Japanese.
	/// </summary>
	public bool GetLanguageIsJapanese (bool buttonCheckFlag = false)
	{
		if (buttonCheckFlag) {
			return (PlayerPrefs.GetInt (settingButtonLanguageKey) == languageJapanese) ? true : false;
		}

		return (PlayerPrefs.GetInt (settingLanguageKey) == languageJapanese) ? true : false;
	}

	[HideInInspector]
	public bool stageSelectToRankingFlag = false;

	public AudioSource touchSound = null;

	//ステージセレクトから飛んできた
	private void SetRankingToStage ()
	{
		stageSelectToRankingFlag = true;
	}

	/// <summary>
	/// Saved play time plus frame time since the last InitPlayTime, kept separate from the
	/// realtimeSinceStartup figure that SaveUserLogin stores.
	/// </summary>
	public double playTimeTotal {
		get;
		private set;
	}

	public string moreUrl = "http://more.example/";

	/// <summary>
	/// Queue for AddJsonOperation; index 0 is the running operation.
	/// </summary>
	private List<JsonOperation> operationList = new List<JsonOperation> ();
	/// <summary>
	/// While true, an expired play-lock timer still advances playLockStage but sends no
	/// PlayUnlockTime action.
	/// </summary>
	public static bool sendTimePlayUnlockFlag = false;
	
	/// <summary>
	/// Parsed from the updateUserStatus response; only user_id and deviceId are read here.
	/// </summary>
	[Serializable]
	public class UserStatus
	{
		public int user_id;
		public string deviceId;
		public string user_state01;
		public string user_state02;
		public string user_state03;
		public string user_state04;
		public string user_state05;
		public bool status;				//エラー値true=エラー、false=正常		
		public bool eof;				//ページ終了フラグ			
	}
	
	//AndroidSettingPluginの広告表示フラグクラス
	[Serializable]
	public class AdList
	{
		/// <summary>
		/// Searched by id in GetAdFlag; string02 of the MoreGame entry becomes moreUrl.
		/// </summary>
		public Ad[] adList;
		
		[Serializable]
		public class Ad
		{
			public int id;
			public int appearanceId;
			public int percentage;
			public int state01;
			public int state02;
			public int state03;
			public int state04;
			public int state05;
			public int state06;
			public string string01;
			public string string02;
		}
	}
	
	/// <summary>
	/// Response of loadIncentiveFlgResource. LoadIncentiveFlagSuccess filters its entries, and the
	/// button handlers reward from the chosen one.
	/// </summary>
	[Serializable]
	public class IncentiveFlag
	{
		public Attribute[] incentive_list;
		[Serializable]
		public class Attribute
		{
			public int id;
			public int activeFlg;
			public string startDatetime;
			public string endDatetime;
			public int dispType;
			public int intervalType;
			public int intervalVolume;
			public int stateCode;
			public int textCode;
			public int isOneTimeOnly;
			public int incentiveType;
			public int incentiveVolume;
			public string title;
			public string message;
			public string textOk;
			public string textNg;
			public string imageName;
			public string url;
		}
	}
	
	/// <summary>
	/// The values index incentiveMessageEndFlags and are sent as disp_type; Max only sizes that
	/// array.
	/// </summary>
	public enum IncentiveParamsType
	{ 
		TitleRate = 0,
		StageStartRate,
		StageResultRate,
		TitleVerCheck,
		Max
	};
	




	/// <summary>
	/// Deducts whole seconds spent offline from a running lock timer. If the timer ran out in the
	/// meantime, it is set to 1 so UpdateStagePlayLockTimer completes the unlock about a second
	/// later and sends the action as usual.
	/// </summary>
	private void InitStagePlayLockTimer ()
	{
		if (0.0f < SaveData.instance.data.playLockTimer) {
			//時間経過分減らす
			SaveData.instance.data.playLockTimer -= (DateTime.Now.Ticks - SaveData.instance.data.logoutTime) / TimeSpan.TicksPerSecond;
			
			//なってなかったらやる
			if(SaveData.instance.data.playLockTimer <= 0.0f){
				SaveData.instance.data.playLockTimer = 1.0f;
			}
		}
	}

	/// <summary>
	/// A positive timer counts down; on expiry playLockStage advances by playLockStageSpan.
	/// </summary>
	private void UpdateStagePlayLockTimer ()
	{
		if (0.0f < SaveData.instance.data.playLockTimer) {
			SaveData.instance.data.playLockTimer -= Time.deltaTime;
			if (SaveData.instance.data.playLockTimer <= 0.0f) {
				// -1 marks the timer as idle so the branch below can start the next lock.
				SaveData.instance.data.playLockTimer = -1.0f;
				SaveData.instance.data.playLockStage += SaveData.playLockStageSpan;
				
				if(!sendTimePlayUnlockFlag) {
					JsonOperation operation = JsonManager.Create ("https://api.example/bubble6web/rest/history/insertUserAction", 
					"device_id", Global.deviceId, 
					"action_state01", "" + SaveData.instance.data.stageStars.Count,
					"action_category", ((int)HistoryActionTypes.PlayUnlockTime).ToString (),
					"app_ver", "2");
					operation.Start ();
				}
			}
		} else if (SaveData.instance.data.playLockStage <= SaveData.instance.data.stageStars.Count && 
		           SaveData.instance.data.playLockTimer < 0.0f && 
		           SaveData.instance.data.stageStars.Count - SaveData.instance.data.playLockStage < 1) {
			// A new lock starts when the timer is idle and stageStars.Count has reached
			// playLockStage but is less than one above it. Example: playLockStage 10 with 10
			// cleared stages starts a countdown of playLockTime.
			SaveData.instance.data.playLockTimer = SaveData.playLockTime;
		}
	}
}
