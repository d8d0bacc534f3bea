/*
 * Shows a numeric countdown: the back sprite's fill drains by elapsed seconds, so each number
 * lasts about one second, and it pauses while frontObject is active or once the countdown flag is
 * cleared. Each time the fill empties it refills and shows the next lower number, and on reaching
 * zero it sends each configured message to its target object.
 */
using UnityEngine;
using System.Collections.Generic;

public class CountDown : MonoBehaviour {

    public UISprite backSprite;
    public UISprite numberSprite;
    public int numberStart;

    int numberCurrent;


    public GameObject frontObject;

    bool countDownFlag = true;

    [System.Serializable]
    public class SendObject
    {
        public GameObject sendObject;
        public string methodName;
        public string stringParam;
    }

    public List<SendObject> sendObjects;


    void Awake()
    {

    }

    // Use this for initialization
    void Start ()
    {
        this.Init();
    }

    public void Init()
    {
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        this.numberCurrent = numberStart;
        this.countDownFlag = true;
        this.backSprite.fillAmount = 1.0f;

        // Sprite names follow the pattern num_ plus the number, so the atlas needs an entry for
        // each value shown.
        this.numberSprite.spriteName = "num_" + numberCurrent;
    }

    public void End()
    {
        if (this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update () {

        // With no frontObject assigned, nothing can hold the countdown except the flag.
        if (this.frontObject != null)
        {
            if (!this.frontObject.activeSelf)
            {
                if (countDownFlag)
                {
                    this.backSprite.fillAmount -= Time.deltaTime;
                }
            }
        }
        else
        {
            if (countDownFlag)
            {
                this.backSprite.fillAmount -= Time.deltaTime;
            }
        }

        if (this.backSprite.fillAmount <= 0.0f)
        {
            this.backSprite.fillAmount = 1.0f;
            numberCurrent--;
            this.numberSprite.spriteName = "num_" + numberCurrent;

            if(numberCurrent == 0)
            {
                for(int i = 0;i < this.sendObjects.Count;i++)
                {
                    if(this.sendObjects[i].sendObject != null)
                    {
                        // DontRequireReceiver lets a target without the named method be skipped
                        // silently.
                        this.sendObjects[i].sendObject.SendMessage(this.sendObjects[i].methodName, this.sendObjects[i].stringParam, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }

    private void CountDownStop()
    {
        countDownFlag = false;
    }

}
