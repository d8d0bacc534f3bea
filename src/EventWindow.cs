/*
 * Drives the event menu's buttons for the weekly Wednesday stage and a server-scheduled event
 * stage, using server time rather than device time. On start, InitEventButton sets titles and the
 * lock state from the ad flag and the cleared-stage count, then CheckEvent fetches the current
 * event. If the event id is positive, a server date-time request follows and decides whether the
 * event button is shown. OpenEventWindow makes a separate date-time request whose success fills in
 * the date labels and sets the window's open flag. Both date-time requests store their handle in
 * the same operation field, and each success handler reads from that field.
 */
using UnityEngine;
using System;
using ObveZa.MonoBehaviour.WWW.Json;

public class EventWindow : MonoBehaviour {

	/// <summary>event window object</summary>
	public MessageWindow eventWindow;

	/// <summary>world button</summary>
	public UISprite eventWorldButtonSprite;
	
	/// <summary>window logo sprite</summary>
	public UISprite eventWindowLogoSprite;
	
	/// <summary>wednesday button</summary>
	public GameObject wednesdayButton;

	/// <summary>event1 button</summary>
	public GameObject event1Button;
	
	/// <summary>world button</summary>
	public GameObject eventWorldButton;
	
	/// <summary>event end time</summary>
	private string eventEndTime = string.Empty;
	
	/// <summary>event start time</summary>
	private string eventStartTime = string.Empty;
	
	/// <summary>event disp end time</summary>
	private string eventDispEndTime = string.Empty;
	
	/// <summary>event disp start time</summary>
	private string eventDispStartTime = string.Empty;
	
	/// <summary>lock sprite object</summary>
	public GameObject lockSprite;
	
	/// <summary>
	/// server datetime object
	/// </summary>
	[System.Serializable]
	public class ServerDateTime {
		/// <summary>year</summary>
		public String dt_y;
	
		/// <summary>month</summary>
		public String dt_M;
	
		/// <summary>date</summary>
		public String dt_d;

		/// <summary>hours</summary>
		public String dt_h;

		/// <summary>min</summary>
		public String dt_m;

		/// <summary>sec</summary>
		public String dt_s;
	}
	
	/// <summary>
	/// server date time object
	/// </summary>
	private ServerDateTime serverDateTime;
	
	/// <summary>ajax operation</summary>
	private ObveZa.MonoBehaviour.WWW.Json.JsonOperation operation;
	
	/// <summary>ad flag</summary>
	private MainManager.AdList.Ad adFlag;
	
	/// <summary>ajax operation</summary>
	private static JsonOperation userStatusOperation;

	/// <summary>ajax operation</summary>
	private ObveZa.MonoBehaviour.WWW.Json.JsonOperation operationCheckEvent;

	/// <summary>event open flag</summary>
	private bool eventOpenFlag = false;

	/// <summary>
	/// Start this instance.
	/// </summary>	
	private void Start () {
		// All setup, including the event check request, starts here, so the buttons are set up
		// once per instance when the component first runs.
		InitEventButton();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>	
	private void Update () {
	}

	/// <summary>
	/// Click this instance.
	/// </summary>
	private void OnClick() {
	}

	/// <summary>
	/// init event button
	/// </summary>
	private void InitEventButton() {
		// A null result for ad flag 21 hides the Wednesday and event world buttons; anything else
		// leaves their active state unchanged.
		this.adFlag = MainManager.instance.GetAdFlag(21);
		if (this.adFlag == null) {
			SetWeekActive(wednesdayButton, false);
			SetWeekActive(eventWorldButton, false);
		}
		// Only the Wednesday title is set here; its date label and lock icon wait for server time
		// in InitEventButtonDate.
		if (MainManager.instance.GetLanguageIsJapanese()) {
			wednesdayButton.transform.FindChild("Title").GetComponent<UILabel>().text = "水曜限定ステージ！";
		} else {
			wednesdayButton.transform.FindChild("Title").GetComponent<UILabel>().text = "Wednesday Stage!";
		}
		// The event world button unlocks once at least 14 stage entries exist in the saved star
		// list; the language check here passes true, unlike the other calls in this class.
		if (SaveData.instance.data.stageStars.Count >= 14) {
			if (MainManager.instance.GetLanguageIsJapanese(true)) {
				this.eventWorldButtonSprite.spriteName = "stage_icon_3_2";
				this.eventWindowLogoSprite.spriteName = "event_jp";
			} else {
				this.eventWorldButtonSprite.spriteName = "stage_icon_3";
				this.eventWindowLogoSprite.spriteName = "event";
			}
		} else {
			// Below the threshold the button is blacked out, its collider is disabled so taps do
			// nothing, and the lock sprite is shown.
			this.eventWorldButtonSprite.spriteName = "frame_9_2";
			this.eventWorldButtonSprite.color = Color.black;
			this.eventWorldButtonSprite.GetComponent<BoxCollider>().enabled = false;
			lockSprite.SetActive(true);
		}
		// Runs after the button setup, so the asynchronous event check can later hide the event
		// button or change its title.
		CheckEvent();
	}

	/// <summary>
	/// init event button date
	/// </summary>
	private void InitEventButtonDate() {
		
		// Only the server's year, month and day are used, so dt is midnight of the server date;
		// the hour is read separately below.
		System.DateTime dt = new System.DateTime(int.Parse(serverDateTime.dt_y), int.Parse(serverDateTime.dt_M), int.Parse(serverDateTime.dt_d));
		
		// Every weekday except Wednesday falls to default, which locks the button, clears its date
		// and disables its collider.
		switch(dt.DayOfWeek) {
		default:
			wednesdayButton.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "lock";
			wednesdayButton.transform.FindChild("Date").GetComponent<UILabel>().text = string.Empty;
			wednesdayButton.GetComponent<BoxCollider>().enabled = false;
			break;
			
		case DayOfWeek.Wednesday:
			if(MainManager.instance.GetLanguageIsJapanese()){
				// Hours left until the end of the day. For example, a server hour of 15 shows 9
				// hours left, and at hour 0 it shows 24.
				wednesdayButton.transform.FindChild("Date").GetComponent<UILabel>().text = "残り" + (24 - int.Parse(serverDateTime.dt_h)) + "時間";
			}else{
				wednesdayButton.transform.FindChild("Date").GetComponent<UILabel>().text = (24 - int.Parse(serverDateTime.dt_h)) + " hours left";
			}
			wednesdayButton.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "frame_9_2";
			wednesdayButton.GetComponent<BoxCollider>().enabled = true;
			break;
			
		}
		// eventEndTime is "non" after any failed or empty event lookup, and eventOpenFlag is only
		// set by LoadWebDateTimeSuccess2, so the countdown only appears after the event-check
		// chain has run.
		if (eventEndTime != "non" && this.eventOpenFlag) {
			// The time string is read positionally: characters 0-1 give the month, 3-4 the day and
			// 6-7 the hour. For example, a string shaped like "03/15 10" gives month 3, day 15,
			// hour 10.
			int eend_m = int.Parse(eventEndTime.Substring(0, 2));
			int eend_d = int.Parse(eventEndTime.Substring(3, 2));
			int eend_h = int.Parse(eventEndTime.Substring(6, 2));
			System.DateTime eend_dt = new System.DateTime(int.Parse(serverDateTime.dt_y), eend_m, eend_d);
			// An end date already earlier in the server year is taken as next year. For example, a
			// server date of Dec 30 with an end of 01/02 gives next Jan 2, which is 3 days away.
			if (eend_dt < dt) eend_dt = eend_dt.AddYears(1);
			TimeSpan diff = (eend_dt - dt);
			int day = diff.Days; //日付(day)
			// Converts whole days to hours and adds the hour difference. For example, day 2, end
			// hour 10 and server hour 20 give 48+10-20 = 38.
			int hour = day * 24 + eend_h - int.Parse(serverDateTime.dt_h); //時間(hour)
			string ago = (MainManager.instance.GetLanguageIsJapanese())? "時間":" hours left";
			// At 24 or more hours the label switches to whole days, so the 38-hour example shows 2
			// days; below that, hours are shown, so 0 days, end hour 10 and server hour 8 shows 2
			// hours.
			if(hour>= 24) {
				ago = (MainManager.instance.GetLanguageIsJapanese())?"日":" days left";
				hour = day;
			}
			if(MainManager.instance.GetLanguageIsJapanese()){
				event1Button.transform.FindChild("Date").GetComponent<UILabel>().text = "残り" + hour + ago;
			}else{
				event1Button.transform.FindChild("Date").GetComponent<UILabel>().text = hour + ago;
			}
			event1Button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "frame_9_2";
			event1Button.GetComponent<BoxCollider>().enabled = true;
		}else{
			// This is the locked state for an event that is missing or closed: lock icon, empty
			// date and no collider.
			event1Button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "lock";
			event1Button.transform.FindChild("Date").GetComponent<UILabel>().text = string.Empty;
			event1Button.GetComponent<BoxCollider>().enabled = false;
		}
	}

	/// <summary>
	/// set week active
	/// </summary>
	/// <param name="weekObject">week object</param>
	/// <param name="activeFlag">active flag</param>
	private void SetWeekActive(GameObject weekObject, bool activeFlag) {
		// SetActive is only called when the requested state differs from activeSelf, so repeated
		// calls leave objects already in that state untouched.
		if (activeFlag) {
			if (!weekObject.activeSelf) {
				weekObject.SetActive(activeFlag);
			}
		} else {
			if (weekObject.activeSelf) {
				weekObject.SetActive(activeFlag);
			}
		}
	}

	/// <summary>
	/// open event window
	/// </summary>
	private void OpenEventWindow() {
		// This only starts the request; the date labels and the window's open flag change later,
		// in LoadWebDateTimeSuccess.
		LoadWebDateTime();
	}
	
	/// <summary>
	/// load datetime
	/// </summary>
	private void LoadWebDateTime() {
		// Only success and failure callbacks are passed; the failure handler is empty, so on
		// failure the window's open flag is never set.
		operation = ObveZa.MonoBehaviour.WWW.Json.JsonManager.Create("https://game-api.example/bubble6web/rest/battle/loadDateTime", LoadWebDateTimeSuccess, LoadWebDateTimeFailure, "device_id", Global.deviceId);
		operation.Start();
	}
	
	/// <summary>
	/// load datetime success
	/// </summary>
	private void LoadWebDateTimeSuccess() {
		// A missing date-time payload returns early, leaving the labels and the window's open flag
		// as they were.
		if (operation.GetJson<ServerDateTime>() == null) return;
		this.serverDateTime = operation.GetJson<ServerDateTime>();
		InitEventButtonDate();
		// The open flag is set only after the date labels are filled, so the window opens with
		// current values.
		eventWindow.openFlag = true;
	}
	
	/// <summary>
	/// load datetime failure
	/// </summary>
	private void LoadWebDateTimeFailure() {
	}

	/// <summary>
	/// save user event data
	/// </summary>
	/// <param name="starNum">star num</param>
	public static void SaveUserEventData(int starNum) {
		// Static, so any caller can send a score without an EventWindow instance. The star count
		// goes in user_value04, the other values are "0", and the login time is the device's local
		// clock formatted as yyyy-MM-dd HH:mm:ss. Only a success callback is given.
		userStatusOperation = ObveZa.MonoBehaviour.WWW.Json.JsonManager.Create("https://game-api.example/bubble6web/rest/battle/insertEventUserScore",
				() => {SaveUserEventDataSuccess();},
				"device_id", Global.deviceId
				, "user_value01", "0"
				, "user_value02", "0"
				, "user_value03", "0"
				, "user_value04", starNum.ToString()
				, "user_value05", "0"
				, "login_datetime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
		);
		// The handle is kept in a static field, so a second call replaces the reference to the
		// first operation.
		userStatusOperation.Start();
	}
	
	/// <summary>
	/// save user event data success
	/// </summary>
	private static void SaveUserEventDataSuccess() {
	}

	/// <summary>
	/// check event
	/// </summary>
	public void CheckEvent() {
		// Called from InitEventButton; its success handler starts the second date-time chain, and
		// every failure path ends in SetEventNon.
		operationCheckEvent = ObveZa.MonoBehaviour.WWW.Json.JsonManager.Create("https://game-api.example/bubble6web/rest/battle/LoadCurrentEvent", CheckEventSuccess, CheckEventFailure, "device_id", Global.deviceId);
		operationCheckEvent.Start();
	}
	
	/// <summary>
	/// check event success
	/// </summary>
	private void CheckEventSuccess() {
		// A null payload or a null event bean both mark the event as absent, which hides the event
		// button.
		if (operationCheckEvent.GetJson<EventRankingManager.EventInformation>() == null) {
			SetEventNon();
			return;
		}
		EventRankingManager.EventInformation eventData = operationCheckEvent.GetJson<EventRankingManager.EventInformation>();
		// The reference is dropped after the payload is read, so the field does not keep the
		// finished operation.
		operationCheckEvent = null;
		if (eventData.EventInfoBean == null) {
			SetEventNon();
			return;
		}
		// A non-positive event id leaves the time strings empty and the button untouched, and
		// nothing further is requested.
		if (eventData.EventInfoBean.eventId > 0) {
			this.eventEndTime = eventData.EventInfoBean.ttlEndDatetime;
			this.eventStartTime = eventData.EventInfoBean.ttlStartDatetime;
			this.eventDispEndTime = eventData.EventInfoBean.eventEndDatetime;
			this.eventDispStartTime = eventData.EventInfoBean.eventStartDatetime;
			// The four time strings must be stored before this call, because
			// LoadWebDateTimeSuccess2 parses them.
			LoadWebDateTime2();
		}
	}
	
	/// <summary>
	/// check event failure
	/// </summary>
	private void CheckEventFailure() {
		SetEventNon();
	}

	/// <summary>
	/// set event non
	/// </summary>
	private void SetEventNon() {
		SetWeekActive(event1Button, false);
		// The "non" marker is the value InitEventButtonDate checks to skip the countdown.
		this.eventEndTime = "non";
	}

	/// <summary>
	/// load datetime2
	/// </summary>
	private void LoadWebDateTime2() {
		operation = ObveZa.MonoBehaviour.WWW.Json.JsonManager.Create("https://game-api.example/bubble6web/rest/battle/loadDateTime", LoadWebDateTimeSuccess2, LoadWebDateTimeFailure2, "device_id", Global.deviceId);
		operation.Start();
	}
	
	/// <summary>
	/// load datetime2 success
	/// </summary>
	private void LoadWebDateTimeSuccess2() {
		// Unlike LoadWebDateTimeSuccess, a missing payload here hides the event button.
		if (operation.GetJson<ServerDateTime>() == null) {
			SetEventNon();
			return;
		}
		this.serverDateTime = operation.GetJson<ServerDateTime>();
		// eventOpenFlag uses the ttl start and end times and decides whether the countdown
		// appears; visibility below uses the separate display start and end times.
		eventOpenFlag = CheckEventBetween();
		if (CheckEventDispBetween()) {
			// The event world button and the event button are only switched on together when the
			// world button is inactive; if it is already active, the event button's state is left
			// as is.
			if(!eventWorldButton.activeSelf) {
				eventWorldButton.SetActive(true);
				SetWeekActive(event1Button, true);
			}
			if (MainManager.instance.GetLanguageIsJapanese()) {
				event1Button.transform.FindChild("Title").GetComponent<UILabel>().text = "イベントステージ！";
			} else {
				event1Button.transform.FindChild("Title").GetComponent<UILabel>().text = "Event Stage!";
			}
		} else {
			SetEventNon();
		}
	}
	
	/// <summary>
	/// load datetime2 failure
	/// </summary>
	private void LoadWebDateTimeFailure2() {
			// Any failure to get server time hides the event button.
			SetEventNon();
	}

	/// <summary>
	/// check event between
	/// </summary>
	/// <returns><c>true</c>, if between was checked, <c>false</c> otherwise.</returns>
	private bool CheckEventBetween() {
		// Same positional format as in InitEventButtonDate. Both strings must be at least 8
		// characters long, with digits in those positions, or parsing throws.
		int eend_m = int.Parse(eventEndTime.Substring(0, 2));
		int eend_d = int.Parse(eventEndTime.Substring(3, 2));
		int eend_h = int.Parse(eventEndTime.Substring(6, 2));
		int estart_m = int.Parse(eventStartTime.Substring(0, 2));
		int estart_d = int.Parse(eventStartTime.Substring(3, 2));
		int estart_h = int.Parse(eventStartTime.Substring(6, 2));
		// Start and end are first placed in the server's year, and the time of day is ignored
		// until the checks below.
		System.DateTime eend_dt = new System.DateTime(int.Parse(serverDateTime.dt_y), eend_m, eend_d);
		System.DateTime estart_dt = new System.DateTime(int.Parse(serverDateTime.dt_y), estart_m, estart_d);
		System.DateTime dt = new System.DateTime(int.Parse(serverDateTime.dt_y), int.Parse(serverDateTime.dt_M), int.Parse(serverDateTime.dt_d));
		// Handles a range that wraps past year end. With start 12/28 and end 01/03, a server date
		// of 12/30 moves the end to next year, while 01/02 moves the start back a year.
		if (eend_dt < estart_dt) {
			if (dt >= estart_dt) eend_dt = eend_dt.AddYears(1); else estart_dt = estart_dt.AddYears(-1);
		}
		// Inside the date range, hours matter only on the boundary days: on the start's day of
		// month the server hour must be at least the start hour, and on the end's day it must be
		// below the end hour.
		if (dt >= estart_dt && dt <= eend_dt) {
			if (estart_d == int.Parse(serverDateTime.dt_d) && estart_h > int.Parse(serverDateTime.dt_h)) {
				return false;
			}
			// The end hour is exclusive. For example, an end hour of 10 closes the event from
			// server hour 10 onward on that day.
			if (eend_d == int.Parse(serverDateTime.dt_d) && eend_h <= int.Parse(serverDateTime.dt_h)) {
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// check event disp between
	/// </summary>
	/// <returns><c>true</c>, if disp between was checked, <c>false</c> otherwise.</returns>
	private bool CheckEventDispBetween() {
		// Same algorithm as CheckEventBetween, applied to the display start and end strings, which
		// decide whether the event button is shown at all.
		int eend_m = int.Parse(eventDispEndTime.Substring(0, 2));
		int eend_d = int.Parse(eventDispEndTime.Substring(3, 2));
		int eend_h = int.Parse(eventDispEndTime.Substring(6, 2));
		int estart_m = int.Parse(eventDispStartTime.Substring(0, 2));
		int estart_d = int.Parse(eventDispStartTime.Substring(3, 2));
		int estart_h = int.Parse(eventDispStartTime.Substring(6, 2));
		System.DateTime eend_dt = new System.DateTime(int.Parse(serverDateTime.dt_y), eend_m, eend_d);
		System.DateTime estart_dt = new System.DateTime(int.Parse(serverDateTime.dt_y), estart_m, estart_d);
		System.DateTime dt = new System.DateTime(int.Parse(serverDateTime.dt_y), int.Parse(serverDateTime.dt_M), int.Parse(serverDateTime.dt_d));
		if (eend_dt < estart_dt) {
			if (dt >= estart_dt) eend_dt = eend_dt.AddYears(1); else estart_dt = estart_dt.AddYears(-1);
		}
		// Same boundary rules as the ttl check: the start hour is inclusive and the end hour
		// exclusive, on matching days of the month.
		if (dt >= estart_dt && dt <= eend_dt) {
			if (estart_d == int.Parse(serverDateTime.dt_d) && estart_h > int.Parse(serverDateTime.dt_h)) {
				return false;
			}
			if (eend_d == int.Parse(serverDateTime.dt_d) && eend_h <= int.Parse(serverDateTime.dt_h)) {
				return false;
			}
			return true;
		}
		return false;
	}

}
