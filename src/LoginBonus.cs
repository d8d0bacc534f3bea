/*
 * Shows a login bonus grid once per qualifying login. On Start the panel and its filter are
 * hidden, the logo alpha is zeroed, the window is reset and a JSON request is sent with the device
 * id and the lower-cased country code. On success with bonus_flg 1, InitLoginBonus updates the
 * login counters in SaveData, builds the grid from clones of bonusBase, grants today's item and
 * places the particle; Open then starts the logo fade. Update raises the logo alpha each frame,
 * and at full alpha the window opens and the particle appears if today's item is not None.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ObveZa.MonoBehaviour.WWW.Json;
using ObveZa.Basic.String;

public class LoginBonus : MonoBehaviour
{
	const string totalText1Jp = "通算ログイン";
	const string totalText2Jp = "日目";
	const string totalText1En = "Day ";
	const string totalText2En = " total login.";
	const string continueText1Jp = "連続ログイン";
	const string continueText2Jp = "日目";
	const string continueText1En = "Day ";
	const string continueText2En = " consecutive login.";

	/// <summary>
	/// Shape of the JSON reply: bonus_flg 1 means a bonus is due and is_renzoku 1 means the login
	/// continues a streak.
	/// </summary>
	[Serializable]
	public class LoginBonusFlag
	{
		public int bonus_flg			= 0;
		public int is_renzoku			= 0;
		public bool eof					= false;
	}
	/// <summary>
	/// Each value is also an index into spriteItemNames, so the enum and that list must stay in the
	/// same order.
	/// </summary>
	public enum Items {
		None = 0,
		Heart = 1,
		Continue = 2,
		Diamond = 3,
	}

	public UISprite loginBonusLogo; //ついでに表示する画像
	public bool loginBonusLogoFade; //上の画像の表示の切り替え
	public Window window;
	public GameObject Filter;
	public UILabel totalLabel;
	public UILabel continueLabel;
	
	LoginBonusFlag loginBonusFlag;
	JsonOperation loginBonusOperation;
	int bonusFlag = 0;
	int continueFlag = 0;

	GameObject particle;

	public GameObject bonusBase;
	List<GameObject> bonusList = new List<GameObject>();

	public Vector3 offsetPos;
	
	public int bonusTotalY;
	public int ContinuDay = 0;

	Vector3 pos;

	bool particleFlag;

	public List<Items> items;
	private	List<string> spriteItemNames = new List<string>() { string.Empty,
																"life",
																"ball",
																"diamond"
	};
	void Awake()
	{

	}

	// Use this for initialization
	void Start ()
	{
		InitOpenAnimation();
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateOpenAnimation();
	}

	public void InitOpenAnimation()
	{
		if( gameObject.activeSelf ) {
			gameObject.SetActive(false);
			Filter.gameObject.SetActive(false);
		}
		loginBonusLogo.alpha = 0;
		loginBonusLogoFade = false;
		window.Init ();

		// The request runs asynchronously, and only its callbacks continue the flow; the failure
		// callback does nothing, so a failed request leaves the panel hidden.
		loginBonusOperation	= JsonManager.Create ("https://lb2.example/bubble6web/rest/user/checkUtil", LoginBonusFlagSuccess, LoginBonusFlagFailure, 
							                  "device_id" , Global.deviceId,
		                      "country_code" , Global.country.ToLower());
		loginBonusOperation.Start();

	}

	private void UpdateOpenAnimation()
	{
		if( loginBonusLogoFade) {
			// Alpha grows by deltaTime, so the fade takes about one second whatever the frame
			// rate.
			loginBonusLogo.alpha += Time.deltaTime;
			if( loginBonusLogo.color.a >= 1.0f ) {
				loginBonusLogoFade = false;
				LogoFadeFinish();
			}
		}
	}
	
	/// <summary>
	/// InitLoginBonus has to run before Open, because it assigns the particle that LogoFadeFinish
	/// reads.
	/// </summary>
	private void LoginBonusFlagSuccess()
	{
		loginBonusFlag = loginBonusOperation.GetJson<LoginBonusFlag>();
		
		bonusFlag = loginBonusFlag.bonus_flg;
		continueFlag = loginBonusFlag.is_renzoku;
		
		if (bonusFlag == 1) {
			InitLoginBonus ();
			Open ();
		}
	}
	
	private void LoginBonusFlagFailure()
	{
	}

	public void Open()
	{
		// Calls made while a fade is already running are ignored.
		if( loginBonusLogoFade ) {
			return;
		}
		loginBonusLogoFade = true;

		if( !gameObject.activeSelf ) {
			gameObject.SetActive(true);
		}
		if( !Filter.gameObject.activeSelf ) {
			Filter.gameObject.SetActive(true);
		}
	}

	private void LogoFadeFinish()
	{
		window.Open();
		// particleFlag is set only when today's cell holds an item other than None.
		if(!particle.activeSelf && particleFlag)
		particle.SetActive (true);
	}


	public void InitLoginBonus()
	{
		int index = 0;
		GameObject icon;
		GameObject frame;
		GameObject check;
		GameObject filter;
		// Integer division, so any surplus items get no cell: with 7 items and bonusTotalY 2 there
		// are 3 columns and 6 cells.
		int bonusTotalX = items.Count / bonusTotalY;
		particleFlag = false;
		// A consecutive login extends the streak, and anything else restarts it at day 1. The
		// total login count always goes up. These changes stay in memory until SaveData saves.
		if( continueFlag == 1 ) {
			SaveData.instance.data.continueLoginTotal++;
			ContinuDay = SaveData.instance.data.continueLoginTotal;
		} else {
			SaveData.instance.data.continueLoginTotal = 1;
			ContinuDay = 1;
		}
		SaveData.instance.data.totalLoginDay++;
		if( MainManager.instance.GetLanguageIsJapanese(false)){

			continueLabel.text = continueText1Jp + SaveData.instance.data.continueLoginTotal.ToString() + continueText2Jp;
			totalLabel.text = totalText1Jp + SaveData.instance.data.totalLoginDay.ToString() + totalText2Jp;
		} else {
			continueLabel.text = continueText1En + SaveData.instance.data.continueLoginTotal.ToString() + continueText2En;
			totalLabel.text = totalText1En + SaveData.instance.data.totalLoginDay.ToString() + totalText2En;
		}

		particle = gameObject.transform.FindChild("Window").gameObject.transform.FindChild("BonusParticle").gameObject;

		for (int j = 0; j < bonusTotalY; ++j) {
				for (int i = 0; i < bonusTotalX; ++i) {
					 bonusList.Add( (GameObject)Instantiate(bonusBase));
					index = i + j * bonusTotalX;
					
					pos = Vector3.zero;
					 // Columns are centred on the template: with 3 columns the multipliers are -1,
					 // 0 and +1 for i = 0, 1 and 2. The y term is negated, so later rows sit below
					 // earlier ones when offsetPos.y is positive.
					 pos.x = (float)(offsetPos.x * (i - Math.Floor(bonusTotalX / 2f))) + bonusBase.transform.localPosition.x;
					 pos.y = (float)(offsetPos.y * -(j - Math.Floor(bonusTotalY / 2f))) + bonusBase.transform.localPosition.y;
					pos.z = offsetPos.z;
					 bonusList[index].transform.parent = bonusBase.transform.parent;
					 bonusList[index].transform.localScale = bonusBase.transform.localScale;
					 bonusList[index].transform.localRotation = bonusBase.transform.localRotation;
					 bonusList[index].transform.localPosition = pos;
					 bonusList[index].name = "bonus_" + i + "_" + j;

					icon = bonusList [index].transform.FindChild ("BonusIcon").gameObject;

					// Today's slot wraps around the item list: with a streak of 9 and 7 items it
					// is (9-1)%7 = 1. Cells after it lose their filter, check and BreathMove.
					if( index > ((ContinuDay - 1) % items.Count)) {
						filter = bonusList [index].transform.FindChild ("BonusFilter").gameObject;
						check = bonusList [index].transform.FindChild ("BonusCheck").gameObject;
						if(filter.activeSelf) filter.SetActive (false);
						if(check.activeSelf) check.SetActive (false);
						Destroy (icon.gameObject.GetComponent<BreathMove>());
					} else if( index == ((ContinuDay - 1) % items.Count)){
						filter = bonusList [index].transform.FindChild ("BonusFilter").gameObject;
						check = bonusList [index].transform.FindChild ("BonusCheck").gameObject;
						if(filter.activeSelf) filter.SetActive (false);
						if(check.activeSelf) check.SetActive (false);
						frame = bonusList [index].transform.FindChild ("BonusFrame").gameObject;
						frame.GetComponent<UISprite>().spriteName = "login_bonus_frame_2";
						pos = bonusList[index].transform.localPosition;
						pos.z = -100;
						particle.transform.localPosition = pos;

						// The reward is credited to SaveData right away, before the window is
						// shown.
						presentBonus(items[index]);
						if(items[index] != Items.None)
						particleFlag = true;
					} else {
						// Earlier cells keep their filter and check as they come from the
						// template, and only stop the breathing motion.
						Destroy (icon.gameObject.GetComponent<BreathMove>());
					}

					// This guard keeps cell indices inside the item list.
					if (index < items.Count) {
						if( items[index] == Items.None ) {
							if( icon.activeSelf ) icon.SetActive (false);
						} else {
							if( !icon.activeSelf ) icon.SetActive (true);
							icon.GetComponent<UISprite>().spriteName = spriteItemNames[(int)items[index]];
						}
					}

					
				}
			}
		// The template is hidden once all the clones have been made.
		if( bonusBase.activeSelf ) bonusBase.SetActive (false);
	}

	private void close()
	{
		if( gameObject.activeSelf ) {
			gameObject.SetActive(false);
		}
		if( Filter.gameObject.activeSelf) {
			Filter.gameObject.SetActive(false);
		}
	}

	private void presentBonus(Items item)
	{
			switch (item) {
			case Items.Continue: 
				// Each item adds one to its matching counter, and None adds nothing.
				SaveData.instance.data.continuePoint += 1;
				break;
			case Items.Heart:
				SaveData.instance.data.chancePoint += 1;
				break;
			case Items.Diamond:
				SaveData.instance.data.diamondPoint += 1;
				break;
			}
		
	}
}
