/*
 * Runs one stage on top of GameManager. It counts the touches left, pauses and resumes the bubble
 * manager around the continue, star-bubble, gear and shop windows, and decides clear or game over.
 * A clear rates 1 to 3 stars from the touches left, saves better stars, reports to the server and
 * advances the stored stage number. In endless mode it records the score locally and on the server
 * instead. Using a continue ticket or star bubble, or finding a diamond, is followed by a report
 * of the item change. The static firstClearFlag carries a first clear from SaveStarData to Retry
 * and StageBack.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cross.Android.Analytics;
using ObveZa.MonoBehaviour.WWW.Json;

public class StageModeManager : GameManager
{
	/// <summary>
	/// The touches left at the clear decide the stars: 8 or more gives 3, 5 to 7 gives 2, and fewer
	/// gives 1. The same values split the star gauge.
	/// </summary>
	public const int STAR_3_NUM = 8;
	public const int STAR_2_NUM = 5;

	/// <summary>
	/// Static, so Retry and StageBack on the result screen can read it. Only SaveStarData sets it,
	/// and it is cleared when one of those two consumes it.
	/// </summary>
	private static bool firstClearFlag = false;
	public bool endlessFlag = false;
	private bool sendScoreFlag = false;
	public StarGauge starGauge1;
	public StarGauge starGauge2;
	public StarGauge starGauge3;
	private float playTime = 0;

	[HideInInspector]
	public bool resultFlag = false;
	[HideInInspector]
	public int starTotal = 0;
	// クリアバブル
	public GameObject clearBubbleA;
	public UILabel clearBubbleARestLabel;
	private int restTouchValue = 0;
	public int restTouchTotal = 0;
	public UILabel restTouchLabel;
	public int debugStageNo = 0;
	public AnalyticsPageView analyticsPageView;
	public List<TouchMessage> backButtons;
	public UILabel stageNumberText;
	private int continueCount = 0;

	public MessageWindow continueWindow;
	private const string message1Jp = "コンティニューしますか？";
	private const string message1En = "Do you want to continue?";
	private const string message2Jp = "本当に終わりますか？";
	private const string message2En = "Do you really over?";
	private const string message3Jp = "バブルを8個増やしますか？";
	private const string message3En = "Do you increase 8 bubble?";
	private const string message4Jp = "ブレイクバブルを使用しますか？";
	private const string message4En = "Use the break bubble?";

	public CountDown countDown;
	public BillingControllerCustom continueTicketBuyButton;
	public BuyDiamondButton lifePointBuyButton;
	public UISprite continueYesButton;
	public UISprite continueNoButton;

	public BuyDiamondButton starBubbleBuyButton;
	public MessageWindow starBubbleWindow;

	public GearSetting gearSetting;

	public MessageWindow shopWindow;
	public List<UILabel> shopLifeList;
	public List<UILabel> shopContinueList;
	public List<UILabel> shopStarBubbleList;
	public List<UILabel> shopLifeLimitPlusList;
	public List<UILabel> shopDiamondList;
	public MessageWindow diamondShopWindow;
	public MessageWindow itemGetWindow;
	public UISprite itemGetLogo;
	public List<CallMethod> clearCallMethodList = new List<CallMethod>();

	void Awake()
	{
		// Endless play starts from stage 1 at the earliest and always in Normal mode, before
		// InitAnalytics reads the stage number.
		if(endlessFlag)
		{
			if(StageData.stageNumber <= 0)
			{
				StageData.stageNumber = 1;
			}
			WorldManager.worldMode = WorldManager.Mode.Normal;
		}
		InitAnalytics();

		MainManager.instance.AllSpriteTranslationJapanese();
	}

	// Use this for initialization
	void Start ()
	{
		// InitRestTouch must run before InitStageGauge, whose third segment is sized from
		// restTouchTotal.
		Init();

		InitRestTouch();
		InitBackButton();
		InitStageNumber();
		InitResult();
		resultWindow.InitStar();
		InitStageGauge();

		MainManager.instance.OpenInformationDialog(3);
	}
	
	// Update is called once per frame
	void Update ()
	{
		base.Update();

		UpdateTimer();
		UpdateClearBubble();
		UpdateStageGauge();
		UpdateShop();
		UpdateBubbleManager();
	}

	void UpdateBubbleManager()
	{
		// Re-applied each frame while either window is open, so nothing else resumes play
		// underneath it.
		if(continueWindow.openFlag || starBubbleWindow.openFlag)
		{
			bubbleManager.stopFlag = true;
		}
	}

	void UpdateTimer()
	{
		playTime += Time.deltaTime;
	}
	
	void InitResult()
	{
		continueWindow.openFlag = false;
		continueWindow.text = MainManager.instance.GetLanguageIsJapanese(false) ? message1Jp : message1En;

	}
	
	/// <summary>
	/// The clear block sets resultFlag before the game-over check runs, so clearing with the last
	/// touch opens the result window rather than the continue window.
	/// </summary>
	void CheckResult()
	{
		// ゲームクリア
		if(bubbleManager.diamondNum <= 0 && !resultWindow.gameObject.activeSelf && !resultFlag)
		{
			resultWindow.rankingSendFlag = false;
			resultWindow.resultLogo = clearLogo;
			bubbleManager.stopFlag = true;

			// Example: 6 touches left is below 8 but at least 5, so starTotal is 2.
			starTotal = 0;
			if(restTouch >= STAR_3_NUM)
			{
				starTotal = 3;
			}
			else if(restTouch >= STAR_2_NUM)
			{
				starTotal = 2;
			}
			else
			{
				starTotal = 1;
			}

			List<int> stageStars = WorldManager.GetStageStars();
			int stageStarsCount = WorldManager.GetStageStarsCount();
			int stageNumber = WorldManager.GetStageNumber();
			int stageTotal = WorldManager.GetStageTotal();
			int worldNumber = WorldManager.GetWorldNumber();

			if(!endlessFlag)
			{
				SaveData.instance.data.chancePoint++;

				if(stageNumber > 0)
				{
					// Saves only a first clear (a stage beyond the saved list) or a better rating.
					// The short-circuit keeps the list index from running past the end.
					if(stageNumber > stageStarsCount || starTotal > stageStars[stageNumber - 1])
					{
						SaveStarData(stageNumber, starTotal);
					}
				}

				// Reports the stage as its server number, with stars, whole seconds played,
				// touches left and touches given. Game over sends the same with 0 stars and
				// category 5 instead of 4.
				JsonManager.Create("https://bubble-server.example/bubble6web/rest/history/insertUserAction", 
				                   "device_id", Global.deviceId,
				                   "action_state01", WorldManager.GetStageNumberAsServer().ToString(),
				                   "action_state02", starTotal.ToString(),
				                   "action_state03", ((int)playTime).ToString(),
				                   "user_state01", restTouch.ToString(),
				                   "user_state02", restTouchTotal.ToString(),
				                   "user_state03", ((int)WorldManager.worldMode).ToString(),
				                   "action_category", "4",
				                   "app_ver", "2"
				                   ).Start();
			}
			else
			{
				if(!sendScoreFlag)
				{
					if(stageNumber == stageTotal)
					{
						JsonManager.Create("https://bubble-server.example/bubble6web/rest/battle/insertUserScore", 
						                   "device_id", Global.deviceId,
						                   "user_value01", Score.currentValueTotal.ToString(),
						                   "user_value02", stageNumber.ToString()
						                   ).Start();

						List<RankingManager.RankList.Rank> localScoreList = SaveData.instance.data.localScoreList;
						bool insertedFlag = false;
						for(int i = 0; i < localScoreList.Count; i++)
						{
							// Keeps the list sorted from high to low. With points 500 and 300, a
							// score of 400 goes in at index 1. An equal score goes after the
							// existing ones, and a score lower than all is appended.
							if(localScoreList[i].point < score.currentValue)
							{
								localScoreList.Insert(i, new RankingManager.RankList.Rank());
								localScoreList[i].countryCode = Global.country;
								localScoreList[i].point = score.currentValue;
								localScoreList[i].userName = SaveData.instance.data.userName;
								localScoreList[i].insertTime = DateTime.Now.ToString();
								insertedFlag = true;
								break;
							}
						}
						if(!insertedFlag)
						{
							localScoreList.Add(new RankingManager.RankList.Rank());
							localScoreList[localScoreList.Count - 1].countryCode = Global.country;
							localScoreList[localScoreList.Count - 1].point = score.currentValue;
							localScoreList[localScoreList.Count - 1].userName = SaveData.instance.data.userName;
							localScoreList[localScoreList.Count - 1].insertTime = DateTime.Now.ToString();
						}
						SaveData.instance.SaveScore(score.currentValue);
					}
					// Set even when the stage is not the last one, so this manager sends the
					// endless score at most once.
					sendScoreFlag = true;
				}
			}

			for(int i = 0; i < clearCallMethodList.Count; i++)
			{
				clearCallMethodList[i].Send();
			}

			// Not the last stage: the stored stage number moves on by one, and the retry button is
			// flagged nextSceneSame. After every hundredth stage the world number moves too:
			// clearing stage 100 moves to world + 1 and stage 101.
			if(stageNumber != stageTotal)
			{
				resultWindow.retryButton.nextSceneSame = true;
				if(MainManager.instance.GetLanguageIsJapanese(true))
				{
					resultWindow.retryLogo.spriteName = "logo_20_jp";
				}
				else
				{
					resultWindow.retryLogo.spriteName = "logo_20";
				}

				if(stageNumber % 100 == 0)
				{
					worldNumber = WorldManager.GetWorldNumber() + 1;
					WorldManager.SetWorldNumber(worldNumber);
				}
				stageNumber = WorldManager.GetStageNumber() + 1;
				WorldManager.SetStageNumber(stageNumber);
			}
			else
			{
				// At the last stage, endless mode still advances the stage past the total. Retry
				// compares StageData's stage number with stageTotal + 1 to restart from stage 1
				// with zeroed scores.
				if(endlessFlag)
				{
					stageNumber = WorldManager.GetStageNumber() + 1;
					WorldManager.SetStageNumber(stageNumber);
				}
			}

			if(!resultWindow.gameObject.activeSelf)
			{
				resultWindow.gameObject.SetActive(true);
			}
			resultWindow.Open();
			resultFlag = true;
		}
		// ゲームオーバー
		if(restTouch <= 0 || bubbleManager.ballUnderMaxFlag)
		{
			if(!resultWindow.gameObject.activeSelf && !resultFlag)
			{
				starTotal = 0;

				// Running out of touches offers a continue with a countdown. Bubbles reaching the
				// bottom limit go straight to game over.
				if(!bubbleManager.ballUnderMaxFlag)
				{
					if(MainManager.instance.GetLanguageIsJapanese(true))
					{
						continueYesButton.spriteName = "logo_1_jp";
						continueNoButton.spriteName = "logo_31_jp";
					}
					else
					{
						continueYesButton.spriteName = "logo_1";
						continueNoButton.spriteName = "logo_31";
					}
					countDown.Init();
					continueWindow.text = MainManager.instance.GetLanguageIsJapanese(false) ? message1Jp : message1En;
					continueWindow.openFlag = true;
				}
				else
				{
					OpenGameOver();
				}
				bubbleManager.stopFlag = true;
				// resultFlag stops this block from repeating; Continue clears it again.
				resultFlag = true;

				List<int> stageStars = WorldManager.GetStageStars();
				int stageStarsCount = WorldManager.GetStageStarsCount();
				int stageNumber = WorldManager.GetStageNumber();
				int stageTotal = WorldManager.GetStageTotal();
				int worldNumber = WorldManager.GetWorldNumber();

				if(!endlessFlag)
				{
					JsonManager.Create("https://bubble-server.example/bubble6web/rest/history/insertUserAction", 
						"device_id", Global.deviceId,
						"action_state01", WorldManager.GetStageNumberAsServer().ToString(),
						"action_state02", 0.ToString(),
						"action_state03", ((int)playTime).ToString(),
						"user_state01", restTouch.ToString(),
						"user_state02", restTouchTotal.ToString(),
						"user_state03", ((int)WorldManager.worldMode).ToString(),
						"action_category", "5",
						"app_ver", "2"
					).Start();
				}
				else
				{
					if(!sendScoreFlag)
					{
						JsonManager.Create("https://bubble-server.example/bubble6web/rest/battle/insertUserScore", 
							"device_id", Global.deviceId,
							"user_value01", Score.currentValueTotal.ToString(),
							"user_value02", stageNumber.ToString()
						).Start();

						List<RankingManager.RankList.Rank> localScoreList = SaveData.instance.data.localScoreList;
						bool insertedFlag = false;
						for(int i = 0; i < localScoreList.Count; i++)
						{
							if(localScoreList[i].point < score.currentValue)
							{
								localScoreList.Insert(i, new RankingManager.RankList.Rank());
								localScoreList[i].countryCode = Global.country;
								localScoreList[i].point = score.currentValue;
								localScoreList[i].userName = SaveData.instance.data.userName;
								localScoreList[i].insertTime = DateTime.Now.ToString();
								insertedFlag = true;
								break;
							}
						}
						if(!insertedFlag)
						{
							localScoreList.Add(new RankingManager.RankList.Rank());
							localScoreList[localScoreList.Count - 1].countryCode = Global.country;
							localScoreList[localScoreList.Count - 1].point = score.currentValue;
							localScoreList[localScoreList.Count - 1].userName = SaveData.instance.data.userName;
							localScoreList[localScoreList.Count - 1].insertTime = DateTime.Now.ToString();
						}

						SaveData.instance.SaveScore(score.currentValue);

						sendScoreFlag = true;
					}
				}
			}
		}

		// Called on every check while exactly 5 touches remain.
		if(restTouch == 5)
		{
			bubbleManager.SetBubble5Left();
		}
	}

	void OpenGameOver()
	{
		// Checks again because a continue may have restored touches while the window was open; in
		// that case play resumes instead of showing game over.
		if(restTouch <= 0 || bubbleManager.ballUnderMaxFlag)
		{
			resultWindow.rankingSendFlag = false;
			resultWindow.resultLogo = gameOverLogo;
			if(!resultWindow.gameObject.activeSelf)
			{
				resultWindow.gameObject.SetActive(true);
			}
			resultWindow.Open();
			
			continueWindow.openFlag = false;
		}
		else
		{
			// 共通部の実装
			BuyStop();
			continueWindow.openFlag = false;
		}

		// Only a normal-mode game over from running out of touches can find an item.
		if(!endlessFlag && restTouch <= 0)
		{
			CheckItemGet();
		}
	}

	void UpdateClearBubble()
	{
		// Negative counts show as 0. The bubble indicator turns on once there is a count and is
		// never turned off here.
		clearBubbleARestLabel.text = bubbleManager.diamondNum > 0 ? bubbleManager.diamondNum.ToString() : 0.ToString();
		
		if(bubbleManager.diamondNum > 0 && !clearBubbleA.activeSelf)
		{
			clearBubbleA.SetActive(true);
		}
	}

	public static void SaveStarData(int stageNumber, int starTotal)
	{
		List<int> stageStars = WorldManager.GetStageStars();
		int stageCount = WorldManager.GetStageStarsCount();
		int stageTotal = WorldManager.GetStageTotal();

		firstClearFlag = false;
		// A first clear is when this stage is exactly one past the saved list. It sets
		// firstClearFlag only if count + 1 < total, and in Difficult mode it also grants a
		// continue ticket.
		if(stageNumber - 1 == stageStars.Count)
		{
			if(stageStars.Count + 1 < stageTotal)
			{
				firstClearFlag = true;
			}

			if(WorldManager.worldMode == WorldManager.Mode.Difficult)
			{
				SaveData.instance.data.continuePoint++;
			}
		}

		List<int> setStarList = new List<int>();
		// Copies the saved stars, with this stage's entry replaced or appended, and stops at the
		// first index past the list. Stars [3,2] with stage 3 give [3,2,starTotal], and with stage
		// 2 give [3,starTotal]. A stage number more than one past the end leaves starTotal out.
		for(int i = 0; ; i++)
		{
			if(i == stageNumber - 1)
			{
				setStarList.Add(starTotal);
			}
			else if(i < stageStars.Count)
			{
				setStarList.Add(stageStars[i]);
			}

			if(i >= setStarList.Count)
			{
				break;
			}
		}
		WorldManager.SaveStarData(setStarList, stageNumber, starTotal);
	}

	/// <summary>
	/// Every assignment also refreshes the on-screen label, including the += and -- used elsewhere.
	/// </summary>
	public int restTouch
	{
		get
		{
			return restTouchValue;
		}
		set
		{
			restTouchValue = value;
			restTouchLabel.text = restTouchValue.ToString();
		}
	}

	void InitRestTouch()
	{
		List<int> stageStars = WorldManager.GetStageStars();
		int stageStarsCount = WorldManager.GetStageStarsCount();
		int stageNumber = WorldManager.GetStageNumber();
		int stageTotal = WorldManager.GetStageTotal();
		int worldNumber = WorldManager.GetWorldNumber();

		// No valid stage means zero touches, which the game-over check treats as out of touches.
		if(stageNumber <= 0)
		{
			restTouchTotal = 0;
			restTouch = 0;
			return;
		}

		restTouchTotal = WorldManager.GetRestTouchTotal(stageNumber);
		restTouch = restTouchTotal;
	}

	void UpdateRestTouch()
	{
	}
	
	void RestTouchDecrement()
	{
		restTouch--;
	}

	void InitAnalytics()
	{
		int stageNumber = WorldManager.GetStageNumber();
		analyticsPageView.page = "Stage" + WorldManager.GetStageNumberAsServer().ToString("000");
	}

	void InitBackButton()
	{
		int stageNumber = WorldManager.GetStageNumber();
		for(int i = 0; i < backButtons.Count; i++)
		{
			if(endlessFlag)
			{
				backButtons[i].nextSceneName = "ModeSelect";
			}
			else
			{
				// Reverses StageIcon's page encoding. Stage 10023 gives 10022/10000 = 1, so
				// StageSelect001, and stages 1 to 10000 map to StageSelect000.
				backButtons[i].nextSceneName = "StageSelect" + ((stageNumber - 1) / 10000).ToString("000");
			}
		}
	}

	void Retry()
	{				
		if(endlessFlag)
		{
			// Replaying costs a chance point in normal mode but not here in endless mode. With no
			// points left, the buy window opens instead.
			if(SaveData.instance.data.chancePoint > 0)
			{
				SceneManager2.instance.Load("Endless");
				if(StageData.stageNumber == StageData.stageTotal + 1)
				{
					Score.currentValueTotal = 0;
					score.currentValue = 0;
					StageData.stageNumber = 1; 
				}
			}
			else
			{
				lifePointBuyButton.OpenBuyWindow();
			}
		}
		else
		{		
			if(SaveData.instance.data.chancePoint > 0)
			{
				// After a first clear, this returns to stage select with the next-stage motion
				// instead of replaying, and it uses no chance point.
				if(firstClearFlag)
				{
					firstClearFlag = false;
					StageSelectManager.SetNextStageMotion();
					SceneManager2.instance.Load("StageSelect000");
				}
				else
				{
					SaveData.instance.data.chancePoint--;
					SceneManager2.instance.Load("Stage");
				}
			}
			else
			{
				lifePointBuyButton.OpenBuyWindow();
			}
		}	
	}

	void StageBack()
	{
		if(endlessFlag)
		{
			SceneManager2.instance.Load("ModeSelect");
		}
		else
		{
			if(firstClearFlag)
			{
				firstClearFlag = false;
				StageSelectManager.SetNextStageMotion();
			}
			SceneManager2.instance.Load("StageSelect000");
		}
	}

	void InitStageNumber()
	{
		int stageNumber = WorldManager.GetStageNumber();
		stageNumberText.text = stageNumber.ToString();
	}

	void BuySccessContinueTicket()
	{
		SaveData.instance.data.continuePoint++;
		SaveData.instance.Save();
	}

	void Continue()
	{
		// A ticket adds 8 touches and clears resultFlag so the checks can fire again. It also
		// redraws every gauge segment the new count reaches. Without a ticket, the purchase flow
		// opens.
		if(SaveData.instance.data.continuePoint > 0)
		{
			SaveData.instance.data.continuePoint--;
			restTouch += 8;
			resultWindow.InitOpenAnimation();
			bubbleManager.stopFlag = false;
			bubbleManager.continueFlag = true;
			resultFlag = false;
			continueCount++;
			continueWindow.openFlag = false;
			continueWindow.text = MainManager.instance.GetLanguageIsJapanese(false) ? message1Jp : message1En;
			ContinueStarGauge();

			// ユーザアイテムの更新があったらShopapiに必ず送る
			BuyDiamondWindow.SendUserItemsData((int)BuyButton.Category.ContinueTicket, 1, WorldManager.GetStageNumberAsServer(), restTouch - StageModeManager.STAR_3_NUM, SaveData.instance.data.continuePoint + 1, SaveData.instance.data.continuePoint, 0, SaveData.instance.data.diamondPoint, SaveData.instance.data.diamondPoint);
		}
		else
		{
			continueTicketBuyButton.OnClickExecuteOnCode();
		}
	}

	void OpenContinueTicketBuyWindow()
	{
		continueTicketBuyButton.OnClickExecuteOnCode();
	}

	void OpenLifePointBuyWindow()
	{
		lifePointBuyButton.OpenBuyWindow();
	}

	void BuySuccessLifePoint()
	{
		SaveData.instance.data.chancePoint += 5;
		SaveData.instance.Save();
	}

	void OnClickBubblePlusButton()
	{
		// Reuses the continue window with the add-8-bubbles text and buttons, after pausing play
		// and stopping the countdown.
		bubbleManager.stopFlag = true;
		countDown.End();

		continueWindow.openFlag = true;

		if(MainManager.instance.GetLanguageIsJapanese(true))
		{
			continueYesButton.spriteName = "logo_28_jp";
			continueNoButton.spriteName = "logo_29_jp";
		}
		else
		{
			continueYesButton.spriteName = "logo_28";
			continueNoButton.spriteName = "logo_29";
		}
		continueWindow.text = MainManager.instance.GetLanguageIsJapanese(false) ? message3Jp : message3En;
	}

	void OnClickStarBubbleButton()
	{
		// Ignored while a star bubble is already active.
		if(bubbleManager.starBubbleFlag)
		{
			return;
		}

		bubbleManager.stopFlag = true;

		starBubbleWindow.openFlag = true;
		starBubbleWindow.text = MainManager.instance.GetLanguageIsJapanese(false) ? message4Jp : message4En;
	}

	void UseStarBubble()
	{
		// Spends one star bubble and resumes play. With none stored, it opens the buy window and
		// play stays paused.
		if(SaveData.instance.data.starBubblePoint > 0)
		{
			SaveData.instance.data.starBubblePoint--;
			bubbleManager.SetStarBubble();
			BuyStop();
			starBubbleWindow.openFlag = false;

			// ユーザアイテムの更新があったらShopapiに必ず送る
			BuyDiamondWindow.SendUserItemsData((int)BuyButton.Category.StarBubble, 1, WorldManager.GetStageNumberAsServer(), restTouch, SaveData.instance.data.starBubblePoint + 1, SaveData.instance.data.starBubblePoint, 0, SaveData.instance.data.diamondPoint, SaveData.instance.data.diamondPoint);
		}
		else
		{
			starBubbleBuyButton.OpenBuyWindow();
		}
	}

	void CloseStarBubbleWindow()
	{
		BuyStop();
		starBubbleWindow.openFlag = false;
	}

	void BuySuccessStarBubble()
	{
		SaveData.instance.data.starBubblePoint += 3;
		SaveData.instance.Save();
	}

	void OpenStarBubbleBuyWindow()
	{
		starBubbleBuyButton.OpenBuyWindow();
	}

	void OnClickShopButton()
	{
		bubbleManager.stopFlag = true;
		OpenContinueTicketBuyWindow();
	}

	void InitStageGauge()
	{
		// Gauge segments are sized 5, 3 and the rest, so a stage with 20 touches gives 5, 3 and
		// 12.
		starGauge1.setBubble(StageModeManager.STAR_2_NUM);
		starGauge2.setBubble(StageModeManager.STAR_3_NUM - StageModeManager.STAR_2_NUM);
		starGauge3.setBubble(restTouchTotal - StageModeManager.STAR_3_NUM);
	}

	void UpdateStageGauge()
	{
		// Only the segment holding the current count is updated. 10 touches set the top segment to
		// 2, 6 set the middle to 1, and 4 set the bottom to 4.
		if(restTouch >= StageModeManager.STAR_3_NUM)
		{
			starGauge3.updateBubble(restTouch - StageModeManager.STAR_3_NUM);
		}
		else if(restTouch >= StageModeManager.STAR_2_NUM)
		{
			starGauge2.updateBubble(restTouch - StageModeManager.STAR_2_NUM);
		}
		else
		{
			starGauge1.updateBubble(restTouch);
		}
	}

	void ContinueStarGauge()
	{
		// Unlike UpdateStageGauge, this refills every segment the restored count reaches, since
		// adding 8 can jump across segment boundaries.
		if(restTouch >= StageModeManager.STAR_3_NUM)
		{
			starGauge3.continueBubble(restTouch - StageModeManager.STAR_3_NUM);
		}
		if(restTouch >= StageModeManager.STAR_2_NUM)
		{
			starGauge2.continueBubble(restTouch - StageModeManager.STAR_2_NUM);
		}
		starGauge1.continueBubble(restTouch);
	}

	/// <summary>
	/// Resumes play and sets continueFlag, the same pair of steps the gear window's closing branch
	/// uses.
	/// </summary>
	public void BuyStop()
	{
		bubbleManager.stopFlag = false;
		bubbleManager.continueFlag = true;
	}

	void OpenGearSetting()
	{
		// Pauses with stopGearFlag when the gear window opens, and resumes when Open returns
		// false.
		if(gearSetting.Open())
		{
			bubbleManager.stopGearFlag = true;
		}
		else
		{
			// 共通部の実装
			bubbleManager.stopGearFlag = false;
			bubbleManager.continueFlag = true;
		}
	}

	void OpenShopWindow()
	{
		shopWindow.openFlag = true;
	}

	void OpenDiamondShopWindow()
	{
		diamondShopWindow.openFlag = true;
	}

	void UpdateShop()
	{
		// Refreshed each frame so the counts stay current after purchases or use.
		for(int i = 0; i < shopLifeList.Count; i++)
		{
			shopLifeList[i].text = "x" + SaveData.instance.data.chancePoint;
		}
		for(int i = 0; i < shopContinueList.Count; i++)
		{
			shopContinueList[i].text = "x" + SaveData.instance.data.continuePoint;
		}
		for(int i = 0; i < shopStarBubbleList.Count; i++)
		{
			shopStarBubbleList[i].text = "x" + SaveData.instance.data.starBubblePoint;
		}
		for(int i = 0; i < shopLifeLimitPlusList.Count; i++)
		{
			shopLifeLimitPlusList[i].text = "x" + SaveData.instance.data.chanceMax;
		}
		for(int i = 0; i < shopDiamondList.Count; i++)
		{
			shopDiamondList[i].text = SaveData.instance.data.diamondPoint.ToString();
		}
	}

	public void OpenItemGetWindow(string getItemSpriteName, string getItemItemName, string getPowerText)
	{
		// Expects child objects named GetItemSprite, GetItemName and GetPowerText under the
		// window.
		itemGetWindow.transform.FindChild("GetItemSprite").GetComponent<UISprite>().spriteName = getItemSpriteName;
		itemGetWindow.transform.FindChild("GetItemName").GetComponent<UILabel>().text = getItemItemName;
		itemGetWindow.transform.FindChild("GetPowerText").GetComponent<UILabel>().text = getPowerText;
		itemGetWindow.Open();
	}

	public void CheckItemGet()
	{
		// Random.Range with ints excludes 100, so only 0 and 1 pass: a 2 in 100 chance.
		if(UnityEngine.Random.Range(0, 100) >= 2)
		{
			return;
		}

		string getItemName = string.Empty;
		string getPowerText = string.Empty;
		if(MainManager.instance.GetLanguageIsJapanese(false))
		{
			getItemName = "[FF0000]アイテム[FFFFFF]発見";
			getPowerText = "[2255FF]にんじん";
		}
		else
		{
			getItemName = "[FF0000]Items [FFFFFF]found";
			getPowerText = "[2255FF]Carrot";
		}
		
		if(MainManager.instance.GetLanguageIsJapanese(true))
		{
			itemGetLogo.spriteName = "logo_33_jp";
		}
		else
		{
			itemGetLogo.spriteName = "logo_33";
		}
		
		OpenItemGetWindow("diamond", getItemName, getPowerText);

		NGUITools.Broadcast("Refresh");
	}

	void GetDiamond()
	{
		// Adds and saves one diamond, then reports the count before and after.
		SaveData.instance.data.diamondPoint++;
		SaveData.instance.Save();

		// ユーザアイテムの更新があったらShopapiに必ず送る
		BuyDiamondWindow.SendUserItemsData((int)BuyButton.Category.Diamond_1, 2, WorldManager.GetStageNumberAsServer(), 1, SaveData.instance.data.diamondPoint - 1, SaveData.instance.data.diamondPoint, 0, 0, 0);
	}


}
