/*
 * Runs the endless mode: each frame a mouse release restarts a stopped timer while bubbles are
 * live, and when the gauge empties it opens the result window, stops the bubbles and records the
 * score in the saved local ranking. The ranking is kept in descending point order and written once
 * per play, guarded by sendScoreFlag.
 */
using UnityEngine;

public class EndlessModeManager : GameManager
{
    /// <summary>
    /// Set after the first save so the score is recorded only once per play.
    /// </summary>
    bool sendScoreFlag = false;

    // Use this for initialization
    private void Start()
    {
        this.Init();
    }

    // Update is called once per frame
    private void Update()
    {
        this.UpdateTimer();
        this.UpdateBlockManager();
    }
    
    private void UpdateBlockManager()
    {
        if (this.timeGauge.restTime <= 0.0f)
        {
            if (!this.resultWindow.gameObject.activeSelf)
            {
                this.resultWindow.Open();
                this.bubbleManager.stopFlag = true;

                //ローカルランキングに記録
                if (!this.sendScoreFlag)
                {
                    System.Collections.Generic.List<RankingManager.RankList.Rank> localScoreList = SaveData.instance.data.localScoreList;
                    bool insertedFlag = false;
                    for (int i = 0;i < localScoreList.Count;i++)
                    {
                        // Strict comparison places a new score after existing equal scores;
                        // example: points 500 and 300 with a score of 400 insert at index 1.
                        if(localScoreList[i].point < score.currentValue)
                        {
                            localScoreList.Insert(i, new RankingManager.RankList.Rank());

                            localScoreList[i].countryCode = Global.country;
                            localScoreList[i].point = score.currentValue;
                            localScoreList[i].userName = SaveData.instance.data.userName;
                            localScoreList[i].insertTime = System.DateTime.Now.ToString();

                            insertedFlag = true;
                            break;
                        }
                    }

                    // A score not above any entry, or any score into an empty list, is appended at
                    // the end.
                    if (!insertedFlag)
                    {
                        localScoreList.Add(new RankingManager.RankList.Rank());
                        localScoreList[localScoreList.Count - 1].countryCode = Global.country;
                        localScoreList[localScoreList.Count - 1].point = score.currentValue;
                        localScoreList[localScoreList.Count - 1].userName = SaveData.instance.data.userName;
                        localScoreList[localScoreList.Count - 1].insertTime = System.DateTime.Now.ToString();
                    }

                    SaveData.instance.Save();

                    this.sendScoreFlag = true;
                }
            }
        }
    }

    // タイマー更新
    private void UpdateTimer()
    {
        if (this.timeGauge.stop)
        {
            if (!this.bubbleManager.stopFlag)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    this.timeGauge.stop = false;
                }
            }
        }
    }

}
