/*
 * Drives the scrollable gift window and its two tabs: pending gifts and past records. Both lists
 * follow the same steps: destroy the old rows, reset the drag panel, request the data, then clone
 * the hidden GiftIndex template once per present, stacked 105 units apart. After building, the
 * clip range and drag collider are resized to the row count. The pending list also switches the
 * "new" label and open button on or off, while history rows are greyed out with their get buttons
 * removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObveZa.MonoBehaviour.WWW.Json;

public class GiftWinodw : MonoBehaviour {
	/// <summary>panel default position</summary>
	private Vector3 draggablePanelDefaultPosition;
	
	/// <summary>panel default range</summary>
	private Vector4 draggablePanelDefaultClipRange;

	/// <summary>distance between index y</summary>
	private const float indexHeight = 105f;

	/// <summary>draggable panel object</summary>
	public UIPanel draggablePanel;
	
	/// <summary>drag collide object</summary>
	public UIDragPanelContents dragCollider;
	
	/// <summary>gift tab text object</summary>
	public UILabel giftTabLabel;
	
	/// <summary>record tab text object</summary>
	public UILabel recordTabLabel;

	/// <summary>gift index object</summary>
	public GiftIndex indexOriginal;
	
	/// <summary>index list object</summary>
	private List<GiftIndex> indexList = new List<GiftIndex>();

	/// <summary>ajax operation</summary>
	private ObveZa.MonoBehaviour.WWW.Json.JsonOperation jsonOperation;
	
	/// <summary>history ajax operation</summary>
	private ObveZa.MonoBehaviour.WWW.Json.JsonOperation historyOperation;
	
	/// <summary>new text object</summary>
	public UILabel newLabel;
	
	/// <summary>new text area object</summary>
	public GameObject openButton;

	/// <summary>
	/// data object
	/// </summary>
	[System.Serializable]
	public class Data {
		/// <summary>
		/// Neither page_max nor the pending flag is copied into the rows; only present_list is
		/// read.
		/// </summary>
		private int page_max;
		
		public Present[] present_list;
		
		/// <summary>
		/// present object
		/// </summary>
		[System.Serializable]
		public class Present {
			/// <summary>present id</summary>
			public int id;
			
			/// <summary>user id</summary>
			public int userId;
			
			/// <summary>sender id</summary>
			public int senderId;
			
			/// <summary>present type</summary>
			public int presentType;
			
			/// <summary>element id</summary>
			public int elementId;
			
			/// <summary>element volume</summary>
			public int elementVolume;
			
			/// <summary>is pending</summary>
			public int isPending;
			
			/// <summary>insert date time</summary>
			public String insertDatetime;
			
			/// <summary>pass present get time</summary>
			public String presentGetTime;
			
			/// <summary>user message</summary>
			public String userMessage;
		}
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		giftTabLabel.text = MainManager.instance.GetLanguageIsJapanese()? "プレゼント" : "GIFT";
		recordTabLabel.text = MainManager.instance.GetLanguageIsJapanese()? "りれき" : "RECORD";
		// The template is deactivated so it never shows as a row; clones are activated one by one
		// in CreateIndex.
		if (indexOriginal.gameObject.activeSelf) {
			indexOriginal.gameObject.SetActive(false);
		}
		// The panel's starting position and clip range are saved before any list loads, so each
		// reload can restore them.
		draggablePanelDefaultPosition = draggablePanel.transform.localPosition;
		draggablePanelDefaultClipRange = draggablePanel.clipRange;
		GetList();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
	}
	
	/// <summary>
	/// get list
	/// </summary>
	private void GetList() {
		// Old rows are destroyed before the request, so the list is empty while waiting.
		for (int i = 0; i < indexList.Count; i++) {
			Destroy(indexList[i].gameObject);
		}
		indexList.Clear();
		// The spring component is disabled so it does not move the panel away from the restored
		// position.
		if (draggablePanel.GetComponent<SpringPanel>() != null) {
			draggablePanel.GetComponent<SpringPanel>().enabled = false;
		}
		draggablePanel.transform.localPosition = draggablePanelDefaultPosition;
		draggablePanel.clipRange = draggablePanelDefaultClipRange;
		// Only a success callback is passed, so on failure the list stays empty.
		jsonOperation = ObveZa.MonoBehaviour.WWW.Json.JsonManager.Create("https://game-api.example/bubble6web/rest/user/requestPresentList", GetListSuccess, "device_id", Global.deviceId);
		jsonOperation.Start();
	}
	
	/// <summary>
	/// get list successes
	/// </summary>
	private void GetListSuccess() {
		Data data = jsonOperation.GetJson<Data>();
		CreateIndex(data);
		UpdatePanelClipRange();
		UpdateDragCollider();
		// Pending gifts have not been received yet, so their get-time text is cleared.
		for (int i = 0; i < indexList.Count; i++) {
			indexList[i].getTimeLabel.text = string.Empty;
		}
		// Any pending row counts as new; an empty list hides both the label and the open button.
		bool isNew = indexList.Count > 0;
		if (newLabel.gameObject.activeSelf != isNew) {
			newLabel.gameObject.SetActive(isNew);
		}
		if (openButton.activeSelf != isNew) {
			openButton.SetActive(isNew);
		}
	}
	
	/// <summary>
	/// get get history
	/// </summary>
	private void GetHistory() {
		for (int i = 0; i < indexList.Count; i++) {
			Destroy(indexList[i].gameObject);
		}
		indexList.Clear();
		if (draggablePanel.GetComponent<SpringPanel>() != null) {
			draggablePanel.GetComponent<SpringPanel>().enabled = false;
		}
		draggablePanel.transform.localPosition = draggablePanelDefaultPosition;
		draggablePanel.clipRange = draggablePanelDefaultClipRange;
		historyOperation = ObveZa.MonoBehaviour.WWW.Json.JsonManager.Create("https://game-api.example/bubble6web/rest/user/requestPresentHistory", GetHistorySuccess, "device_id", Global.deviceId);
		historyOperation.Start();
	}
	
	/// <summary>
	/// get get history successes
	/// </summary>
	private void GetHistorySuccess() {
		Data data = historyOperation.GetJson<Data>();
		CreateIndex(data);
		// Every history row is greyed out and loses its button, so past gifts can't be claimed
		// again, and its insert time is blanked.
		for (int i = 0; i < indexList.Count; i++) {
			indexList[i].Hide();
			indexList[i].insertTimeLabel.text = string.Empty;
		}
		UpdatePanelClipRange();
		UpdateDragCollider();
	}

	/// <summary>
	/// create index
	/// </summary>
	/// <param name="data">data object</param>
	private void CreateIndex(Data data) {
		// An absent list adds no rows; the resize calls that follow then shrink the panel and
		// collider to zero rows.
		if (data.present_list == null) return;
		for (int i = 0; i < data.present_list.Length; i++) {
			// Each clone is placed under the template's parent with the same scale.
			GiftIndex index = Instantiate(indexOriginal) as GiftIndex;
			index.transform.parent = indexOriginal.transform.parent;
			index.transform.localScale = indexOriginal.transform.localScale;
			// indexList.Count grows by one per row, so row k sits 105*k units below the template:
			// rows 0, 1 and 2 sit at 0, -105 and -210.
			index.transform.localPosition = indexOriginal.transform.localPosition + Vector3.down * indexHeight * indexList.Count;
			index.gameObject.SetActive(true);
			index.textLabel.text = data.present_list[i].userMessage;
			index.insertTimeLabel.text = data.present_list[i].insertDatetime;
			index.getTimeLabel.text = data.present_list[i].presentGetTime;
			index.id = data.present_list[i].id;
			index.presentType = data.present_list[i].presentType;
			index.elementId = data.present_list[i].elementId;
			index.elementVolume = data.present_list[i].elementVolume;
			// The label shows the amount granted, which is also the amount GetItem adds.
			index.getCountLabel.text = index.elementVolume.ToString();
			switch ((BuyButton.Category)index.presentType) {
				case BuyButton.Category.ContinueTicket:
					index.icon.spriteName = "ball";
					break;
				case BuyButton.Category.LifeUp:
					index.icon.spriteName = "life";
					break;
				case BuyButton.Category.StarBubble:
					index.icon.spriteName = "block_26_1";
					break;
				case BuyButton.Category.LifeLimitPlus:
					index.icon.spriteName = "add_life";
					break;
				case BuyButton.Category.BombBubble:
					index.icon.spriteName = "block_18_1";
					break;
				case BuyButton.Category.AllColorBubble:
					index.icon.spriteName = "block_19_1";
					break;
				case BuyButton.Category.SameColorBubble:
					index.icon.spriteName = "block_22_1";
					break;
				case BuyButton.Category.Diamond_1:
					index.icon.spriteName = "diamond";
					break;
				case BuyButton.Category.StageUnlock:
					index.icon.spriteName = "frame_6_1";
					break;
				case BuyButton.Category.DifficultStageUnlock:
					index.icon.spriteName = "frame_6_6";
					break;
				case BuyButton.Category.WednesdayEventStageUnlock:
					index.icon.spriteName = "frame_6_7";
					break;
				// For an unknown type, the message is replaced and the get button is destroyed, so
				// an unsupported present can't be claimed.
				default:
					index.textLabel.text = MainManager.instance.GetLanguageIsJapanese()? "バージョン未対応" : "Version not supported";
					Destroy(index.getButton.gameObject);
					break;
			}
			indexList.Add(index);
		}
	}
	
	/// <summary>
	/// update panel clip range
	/// </summary>
	private void UpdatePanelClipRange() {
		// With fewer than 5 rows, the clip area shrinks to fit them. At 5 or more rows it keeps
		// the default range restored before the request.
		if (indexList.Count < 5) {
			// For n rows the height is 105n+30 and the centre is -52.5n+15. For example, 3 rows
			// give a height of 345 centred at -142.5, which covers the rows stacked downward from
			// the template.
			draggablePanel.clipRange = new Vector4(draggablePanel.clipRange.x, indexHeight * indexList.Count * -0.5f + 15f, draggablePanel.clipRange.z, indexHeight * indexList.Count + 30f);
		}
	}

	/// <summary>
	/// update drag collider
	/// </summary>
	private void UpdateDragCollider() {
		// The drag area is 105 units tall per row, so zero rows give it zero height.
		dragCollider.transform.localScale = new Vector3(dragCollider.transform.localScale.x, indexHeight * indexList.Count, dragCollider.transform.localScale.z);
	}

	/// <summary>
	/// Clicks the open button.
	/// </summary>
	private void ClickOpenButton() {
		// Opening hides the "new" label before reloading; GetListSuccess then shows it again if
		// rows remain.
		if (newLabel.gameObject.activeSelf) {
			newLabel.gameObject.SetActive(false);
		}
		GetList();
	}
}
