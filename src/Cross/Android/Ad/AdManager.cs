/*
 * Chooses which ad network serves each ad slot, and forwards ad events to registered controllers.
 * The first AdManager to wake becomes the static instance. Its Start marks the table loaded and
 * runs, once, every Judge call queued on StartExecute before then. Judge rolls 0 to 99 against the
 * running total of percentages in the slot's rows of adTable. The On… methods each take a
 * controller Id and pass the event to the first registered live controller with that Id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Cross.Android.Ad {
	public class AdManager : MonoBehaviour {
		
		[Serializable]
		public class InfomationData {
			public Mediation mediation;
			public AdMob adMob;
			public Nend nend;
			public Aster aster;
			public GameFeat gameFeat;
			public DirectTap directTap;
			public AppliPromotion appliPromotion;
			
			[Serializable] public class Unit { public string adUnitId; public int size; }
			[Serializable] public class Spot { public string spotID; public string apiKey; }
			[Serializable] public class Mediation { public Unit banner; public Unit interstitial; }
			[Serializable] public class AdMob { public Unit interstitial; public Unit dialog; }
			[Serializable] public class Nend { public Spot interstitial; public Spot icon; public Spot dialog; }
			[Serializable] public class Aster { public AsterIcon icon; }
			[Serializable] public class AsterIcon { public string mediaCode; }
			[Serializable] public class GameFeat { public GameFeatIcon icon; }
			[Serializable] public class GameFeatIcon { public string span; }
			[Serializable] public class DirectTap { public DirectTapIcon icon; }
			[Serializable] public class DirectTapIcon { public string appCode; }
			[Serializable] public class AppliPromotion { public AppliPromotionInterstitial interstitial; }
			[Serializable] public class AppliPromotionInterstitial { public string androidAppKey; }
		}
		
		/// <summary>
		/// Ad rows (slot, network number, percentage) and per-slot text rows; Judge reads it only
		/// after Start has run.
		/// </summary>
		public AdTable adTable = new AdTable();
		
		public InfomationData adInfomationData;
		
		/// <summary>
		/// Set by the first Awake only; later AdManagers never replace it and return at once from
		/// Start.
		/// </summary>
		private static AdManager instance;
		
		/// <summary>
		/// Static, so registrations outlast any one AdManager; null entries are pruned on each
		/// registration, and a controller already in the list is not added twice.
		/// </summary>
		private static List<AdController> adControllerList = new List<AdController>();
		
		/// <summary>
		/// Holds deferred Judge calls until Start, which clears it before invoking so each queued
		/// handler runs once.
		/// </summary>
		public static event Action<AdTable> StartExecute;
		
		/// <summary>
		/// False until the instance's Start runs; while false, Judge defers itself instead of
		/// rolling.
		/// </summary>
		public static bool IsLoaded { get; private set; }
		
		public static bool IsConnect {
			get {
				return Application.internetReachability != NetworkReachability.NotReachable;
			}
		}
		
		/// <summary>
		/// Null until some AdManager has woken; the same holds for AdInfomationData.
		/// </summary>
		public static GameObject GameObject {
			get {
				return instance == null ? null : instance.gameObject;
			}
		}
		
		public static InfomationData AdInfomationData {
			get {
				return instance == null ? null : instance.adInfomationData;
			}
		}
		
		void Awake () {
			if (instance == null) {
				instance = this;
				IsLoaded = false;
			}
		}
		
		void Start () {
			if (instance != this) {
				return;
			}
			IsLoaded = true;
			// Copying and clearing before the call means a handler added during invocation is not
			// run by this call.
			var execute = StartExecute;
			StartExecute = null;
			if (execute != null) {
				execute (adTable);
			}
		}
		
		public static void RegisterAdController (AdController adController) {
			adControllerList.RemoveAll (c => c == null);
			if (!adControllerList.Contains (adController)) {
				adControllerList.Add (adController);
			}
		}
		
		// ad: the serving network's number (1 = first of the AdType's enum), 0 when none serves the slot
		public static void Judge (AdSetting adSetting, Action<int, AdTable.Status> result) {
			// With no AdManager in existence the caller gets no ad (0) and an empty Status whose
			// strings are blank.
			if (instance == null) {
				result (0, new AdTable.Status ());
				return;
			}
			if (!IsLoaded) {
				// Before Start, the call is replayed from Start with the same arguments; the
				// adTable passed to the handler is ignored.
				StartExecute += (adTable) => Judge (adSetting, result);
				return;
			}
			var table = instance.adTable;
			// First status row for the slot, or a fresh Status with empty strings when the table
			// has none.
			var status = Array.Find (table.statusList, s => s.adSetting == adSetting) ?? new AdTable.Status ();
			// The int overload of Random.Range excludes its maximum, so roll is 0 to 99.
			var roll = UnityEngine.Random.Range (0, 100);
			var sum = 0;
			// Only this slot's rows count, in adList order. Example: rows of 30 and 50 give roll
			// 0–29 to the first, 30–79 to the second, and 80–99 falls through to no ad.
			foreach (var ad in table.adList) {
				if (ad.adSetting != adSetting) {
					continue;
				}
				sum += ad.percentage;
				if (roll < sum) {
					result (ad.company, status);
					return;
				}
			}
			// Reached when no row claimed the roll or the slot has no rows.
			result (0, status);
		}
		
		/// <summary>
		/// Only the first non-null controller with a matching Id gets the event; an unknown Id is
		/// dropped silently.
		/// </summary>
		private static void Send (string id, Action<AdController> action) {
			var adController = adControllerList.Find (c => c != null && c.Id == id);
			if (adController != null) {
				action (adController);
			}
		}
		
		/// <summary>
		/// Each event method takes a controller Id and calls the same-named method on the matching
		/// AdController.
		/// </summary>
		public void OnLoadStart (string id) { Send (id, c => c.OnLoadStart ()); }
		public void OnLoadSuccess (string id) { Send (id, c => c.OnLoadSuccess ()); }
		public void OnLoadFailure (string id) { Send (id, c => c.OnLoadFailure ()); }
		public void OnShowStart (string id) { Send (id, c => c.OnShowStart ()); }
		public void OnShowSuccess (string id) { Send (id, c => c.OnShowSuccess ()); }
		public void OnShowFailure (string id) { Send (id, c => c.OnShowFailure ()); }
		public void OnCloseStart (string id) { Send (id, c => c.OnCloseStart ()); }
		public void OnCloseSuccess (string id) { Send (id, c => c.OnCloseSuccess ()); }
		public void OnCloseFailure (string id) { Send (id, c => c.OnCloseFailure ()); }
		public void OnClickAd (string id) { Send (id, c => c.OnClickAd ()); }
		public void OnLeaveApplication (string id) { Send (id, c => c.OnLeaveApplication ()); }
		public void OnReturnFromAd (string id) { Send (id, c => c.OnReturnFromAd ()); }
	}
}
