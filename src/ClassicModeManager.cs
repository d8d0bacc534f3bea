/*
 * Runs the level-based mode on top of the shared game manager: each frame a mouse release restarts
 * a stopped timer, an empty time gauge opens the result window, and reaching the score threshold
 * starts a level-up. A level-up is three steps chained by iTween completion callbacks: LevelUp
 * slides the bubble field down and the clear logo in, LevelUp_flow2 resets the field, raises level
 * and timer speed, refills time and sets the next threshold, and LevelUp_flow3 re-enables bubbles
 * with the timer left stopped.
 */
using UnityEngine;
using System.Collections;

public class ClassicModeManager : GameManager
{
    public TextMesh levelLabel;
    public GameObject ClearLogo;

    /// <summary>
    /// Per-level score increments; index 0 is the first threshold, and levels past the array length
    /// use the formula in LevelUp_flow2.
    /// </summary>
    public int[] levelUpScore;
    public float levelUpAddTimerSpeed;
    public float maxTimerSpeed;

    /// <summary>
    /// Cumulative score at which the next level-up begins.
    /// </summary>
    int nextScore;

    int level = 1;

    // Use this for initialization
    private void Start()
    {
        this.Init();
        this.InitLevel();
    }

    // Update is called once per frame
    private void Update()
    {
        // Called explicitly so the shared per-frame menu update still runs alongside this mode's
        // steps.
        base.Update();

        this.UpdateTimer();
        this.UpdateBlockManager();
        this.UpdateLevel();
    }
    
    private void UpdateBlockManager()
    {
        if(this.timeGauge.restTime <= 0.0f)
        {
            if (!this.resultWindow.gameObject.activeSelf)
            {
                this.resultWindow.Open();
                this.bubbleManager.stopFlag = true;
            }
        }
    }

    // タイマー更新
    private void UpdateTimer()
    {
        if (this.timeGauge.stop)
        {
            if(!this.bubbleManager.stopFlag)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    this.timeGauge.stop = false;
                }
            }
        }
    }

    private void InitLevel()
    {
        this.nextScore = this.levelUpScore[0];
    }

    private void UpdateLevel()
    {
        if (nextScore <= this.score.currentValue)
        {
            this.LevelUp();
        }
    }

    private void LevelUp()
    {
        this.timeGauge.stop = true;
        this.bubbleManager.stopFlag = true;


        Hashtable param = new Hashtable();
        param.Add("oncompletetarget", this.gameObject);
        param.Add("oncomplete", "LevelUp_flow2");
        param.Add("time", 3);
        param.Add("y", -800);
        param.Add("islocal", true);
        iTween.MoveTo(this.bubbleManager.gameObject, param);


        param = new Hashtable();
        param.Add("time", 1);
        param.Add("y", 0);
        param.Add("islocal", true);
        iTween.MoveTo(this.ClearLogo.gameObject, param);
        
    }

    private void LevelUp_flow2()
    {
        this.bubbleManager.Init();

        this.level ++;
        this.levelLabel.text = this.level.ToString();
        // Speed grows by a fixed step per level and is clamped at maxTimerSpeed.
        this.timeGauge.speed += this.levelUpAddTimerSpeed;
        if (this.timeGauge.speed > this.maxTimerSpeed)
        {
            this.timeGauge.speed = this.maxTimerSpeed;
        }
        this.timeGauge.AddTime(this.timeGauge.maxTime);

        // Example with levelUpScore of length 3: reaching level 2 adds levelUpScore[1], while
        // reaching level 4 adds 10000 + (4 - 3) * 1000 = 11000.
        if (this.level <= this.levelUpScore.Length)
        {
            this.nextScore += this.levelUpScore[this.level - 1];
        }
        else
        {
            this.nextScore += 10000 + (this.level - this.levelUpScore.Length) * 1000;
        }

        Hashtable param = new Hashtable();
        param.Add("oncompletetarget", this.gameObject);
        param.Add("oncomplete", "LevelUp_flow3");
        param.Add("time", 2);
        param.Add("y", 0);
        param.Add("islocal", true);
        iTween.MoveTo(this.bubbleManager.gameObject, param);


        param = new Hashtable();
        param.Add("time", 1.5f);
        param.Add("y", 800);
        param.Add("islocal", true);
        iTween.MoveTo(this.ClearLogo.gameObject, param);
    }

    private void LevelUp_flow3()
    {
        // The timer stays stopped while bubbles are live again; UpdateTimer restarts it on the
        // next mouse release.
        this.timeGauge.stop = true;
        this.bubbleManager.stopFlag = false;
    }
}
