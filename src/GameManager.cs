/*
 * Holds the shared parts of a play scene and prepares them: Init resets the bubble manager, resets
 * the result and menu windows, makes the three logos active but transparent, and registers a score
 * callback with the bubble manager. That callback adds the bubble manager's addScoreValue to this
 * scene's score and to a static running total.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public BubbleManager bubbleManager;
    public ResultWindow resultWindow;
    public UISprite resultLogo;
    public UISprite clearLogo;
    public UISprite gameOverLogo;
         
    public Window menuWindow;

    bool timeStopTemp;

    public TimeGauge timeGauge;
    public Score score;
    public Effect effect;

    public float timeBonus = 0.175f;

    // Use this for initialization
    private void OnEnable()
    {

        // Init runs on enable as well as on start, so each step inside it must tolerate being
        // repeated.
        this.Init();
    }

    private void Start()
    {
        this.Init();
    }
       

    protected void Init()
    {
        this.InitBubbleManager();
        this.InitWindow();

        this.InitBubbleReleaseBonus();

    }

    // Update is called once per frame
    protected void Update()
    {
        this.UpdateMenuWindow();
    }

    private void InitBubbleManager()
    {
        this.bubbleManager.Init();
    }

    private void InitWindow()
    {
        this.resultWindow.InitOpenAnimation();

        this.menuWindow.Init();



        // Logos are activated but set to zero alpha, so they start invisible yet ready to be faded
        // in.
        if (!this.resultLogo.gameObject.activeSelf)
        {
            this.resultLogo.gameObject.SetActive(true);
        }

        if (!this.clearLogo.gameObject.activeSelf)
        {
            this.clearLogo.gameObject.SetActive(true);
        }

        if (!this.gameOverLogo.gameObject.activeSelf)
        {
            this.gameOverLogo.gameObject.SetActive(true);
        }

        this.resultLogo.alpha = 0.0f;
        this.clearLogo.alpha = 0.0f;
        this.gameOverLogo.alpha = 0.0f;
    }


    private void Stop()
    {
        this.bubbleManager.stopFlag = true;
    }

    private void StopFinish()
    {
        this.bubbleManager.stopFlag = false;
    }

    void OnApplicationPause()
    {
    }
    
 

    //-------------------------------------------



    // シーン毎のBubbleRelease処理の追加
    private void InitBubbleReleaseBonus()
    {
        // Removing first keeps repeated Init calls from registering the bonus twice.
        this.bubbleManager.bubbleReleaseFuncs.Remove(BubbleReleaseBonus);
        this.bubbleManager.bubbleReleaseFuncs.Add(BubbleReleaseBonus);
    }

    private void BubbleReleaseBonus()
    {
        this.score.currentValue += this.bubbleManager.addScoreValue;
        Score.currentValueTotal += this.bubbleManager.addScoreValue;
    }

    //-------------------------------------------
    //メニュー関係
    private void UpdateMenuWindow()
    {

    }
}
