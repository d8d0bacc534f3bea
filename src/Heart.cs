/*
 * Displays up to five life hearts in a row and animates losing one. Start clones the template
 * heart and frame five times, spacing copies by the template's x scale, and hides the templates;
 * Update then shows each heart only while its number is within the saved chancePoint.
 * PlayAnimation flies the last shown heart to fallTarget while doubling its size, then iTween
 * calls PlayParticle, which bursts particles, plays a sound unless muted, and spins and shrinks
 * the heart before invoking the method name given to PlayAnimation on the given object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Heart : MonoBehaviour {

    public GameObject animeFilter;

    public GameObject heartBase;
    public GameObject heartFrame;
    public GameObject fallTarget;

    public ParticleSystem heartParticle;
    public ParticleSystem heartLoopParticle;

    Vector3 pos;


    GameObject heartFrameTemp;

    List<GameObject> heartList = new List<GameObject>();

    GameObject targetObject;

    string targetFunc;


    public AudioSource heartSound;




    // Use this for initialization
    void Awake()
    {

    }

	// Use this for initialization
	void Start ()
    {
        for(int i = 0;i < 5;i++)
        {
            heartList.Add((GameObject)Instantiate(heartBase));
            heartFrameTemp = (GameObject)Instantiate(heartFrame);

            pos = heartBase.transform.localPosition;
            // Example: with a template x scale of 40, heart 3 sits 80 units right of the template.
            pos.x += heartBase.transform.localScale.x * i;

            heartList[i].transform.parent = heartBase.transform.parent;
            heartList[i].transform.localScale = heartBase.transform.localScale;
            heartList[i].transform.localRotation = heartBase.transform.localRotation;
            heartList[i].transform.localPosition = pos;
            heartList[i].name = "heart_" + (i + 1);

            heartFrameTemp.transform.parent = heartBase.transform.parent;
            heartFrameTemp.transform.localScale = heartBase.transform.localScale;
            heartFrameTemp.transform.localRotation = heartBase.transform.localRotation;
            heartFrameTemp.transform.localPosition = pos;
            heartFrameTemp.name = "heart_frame_" + (i + 1);


            // Heart i + 1 is hidden when chancePoint is below it, so chancePoint 3 shows heart_1
            // to heart_3.
            if (SaveData.instance.data.chancePoint < i + 1)
            {
                if (heartList[i].activeSelf)
                {
                    heartList[i].SetActive(false);
                }
            }
        }

        if (heartBase.activeSelf)
        {
            heartBase.SetActive(false);
        }

        if (heartFrame.activeSelf)
        {
            heartFrame.SetActive(false);
        }

    }
	
	// Update is called once per frame
	void Update ()
    {
        // Re-evaluated every frame so the row follows chancePoint changes made elsewhere.
        for (int i = 0; i < 5; i++)
        {
            if (SaveData.instance.data.chancePoint < i + 1)
            {
                if (heartList[i].activeSelf)
                {
                    heartList[i].SetActive(false);
                }
            }
            else
            {
                if (!heartList[i].activeSelf)
                {
                    heartList[i].SetActive(true);
                }
            }
        }
    }


    public void PlayAnimation(GameObject targetObjectData, string targetFuncData)
    {
        targetObject = targetObjectData;
        targetFunc = targetFuncData;

        if(!this.animeFilter.activeSelf)
        {
            this.animeFilter.SetActive(true);
        }

        // The last shown heart is chancePoint - 1: chancePoint 3 animates heart_3, values above
        // five use heart_5, and zero or less returns with the filter already shown and the
        // callback never invoked.
        int index = SaveData.instance.data.chancePoint - 1;
        if (index < 0)
        {
            return;
        }
        if (index >= heartList.Count)
        {
            index = heartList.Count - 1;
        }

        this.heartLoopParticle.transform.localPosition = this.heartList[index].transform.localPosition;
        // The loop particle is reparented to the heart so it follows the flight.
        this.heartLoopParticle.transform.parent = this.heartList[index].transform;
        this.heartLoopParticle.Play();

        iTween.MoveTo(heartList[index].gameObject, iTween.Hash("x", this.fallTarget.transform.position.x, "y", this.fallTarget.transform.position.y, "time", 1.25f, "oncomplete", "PlayParticle", "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.easeInOutCubic));
        iTween.ScaleTo(heartList[index].gameObject, iTween.Hash("x", this.heartList[index].transform.localScale.x * 2, "y", this.heartList[index].transform.localScale.y * 2, "z", this.heartList[index].transform.localScale.z * 2, "time", 1.25f, "easetype", iTween.EaseType.easeInCubic));
    }

    public void PlayParticle()
    {
        // Recomputes the same index as PlayAnimation, so chancePoint must not change between the
        // two calls.
        int index = SaveData.instance.data.chancePoint - 1;
        if (index < 0)
        {
            return;
        }
        if (index >= heartList.Count)
        {
            index = heartList.Count - 1;
        }

        this.StartParticle(index);
        
        if (!SaveData.instance.data.muteFlag)
        {
            this.heartSound.Play();
        }

        // The stored callback fires when this 0.3 second spin ends, well before the 1.5 second
        // shrink finishes.
        iTween.RotateTo(heartList[index].gameObject, iTween.Hash("z", 720, "time", 0.3f, "oncomplete", this.targetFunc, "oncompletetarget", this.targetObject));
        iTween.ScaleTo(heartList[index].gameObject, iTween.Hash("x", 0, "y", 0, "z", 0, "time", 1.5f));
    }

    private void StartParticle(int index)
    {
        this.heartParticle.transform.localPosition = this.heartList[index].transform.localPosition;
        this.heartParticle.Play();
    }
}
