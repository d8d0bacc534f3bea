/*
 * Drives the stage result panel. Awake hides the panel and filter and resets the logo. Open shows
 * them, starts a logo fade and requests an information dialog; when the fade completes the window
 * opens. After InitStar has made three star clones, Update reveals one star every starDiray
 * seconds up to the stage's star total, with sound unless muted, and separately shows the star
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultWindow : MonoBehaviour
{

	public Score score;
	public UISprite resultLogo; //ついでに表示する画像
	public bool resultLogoFade; //上の画像の表示の切り替え
	public bool rankingSendFlag;
	public Window window;
	public GameObject Filter;

	public TouchMessage retryButton;
	public UISprite retryLogo;
	
	public GameObject starBase;
	private Vector3 pos;
	public GameObject starWaku;

	public StageModeManager stageManager;

	List<GameObject> starList = new List<GameObject>();

	public float starDiray;
	public float particleDiray;

	float starTimer = 0;
	float wakuTimer = 0;
	int starCount = 0;

	void Awake()
	{
		InitOpenAnimation();
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateOpenAnimation();
		UpdateStar();
	}
	
	public void InitOpenAnimation()
	{
		if( gameObject.activeSelf ) {
			gameObject.SetActive(false);
			Filter.gameObject.SetActive(false);
		}
		resultLogo.alpha = 0;
		resultLogoFade = false;
		window.Init ();
	}
	
	private void UpdateOpenAnimation()
	{
		if( resultLogoFade) {
			resultLogo.alpha += Time.deltaTime;
			if( resultLogo.color.a >= 1.0f ) {
				resultLogoFade = false;
				ResultFadeFinish();
			}
		}
	}

	public void Open()
	{
		if( resultLogoFade ) {
			return;
		}
		resultLogoFade = true;

		if( !gameObject.activeSelf ) {
			gameObject.SetActive(true);
		}
		if( !Filter.gameObject.activeSelf ) {
			Filter.gameObject.SetActive(true);
		}

		MainManager.instance.OpenInformationDialog((int)MainManager.IncentiveParamsType.StageResultRate);

	}
	
	private void ResultFadeFinish()
	{
		window.Open();
	}

	public void InitStar()
	{
		starTimer = 0;
		starCount = 0;
		// Overrides any inspector value of starDiray and sets the reveal delay to one second.
		starDiray = 1.0f;
		if( starBase.activeSelf ) {
			starBase.SetActive(false);
		}
		if( starWaku.activeSelf ) {
			starWaku.SetActive(false);
		}
		for(int i = 0; i < 3; ++i) {
			starList.Add ((GameObject)Instantiate(starBase));
			pos = starBase.transform.localPosition;
			// Mirrors the template's x: i = 0 keeps x, i = 1 gives 0 and i = 2 gives -x.
			pos.x = pos.x * (1-i);
			starList[i].transform.parent = starBase.transform.parent;
			starList[i].transform.localScale = starBase.transform.localScale;
			starList[i].transform.localRotation = starBase.transform.localRotation;
			starList[i].transform.localPosition = pos;
			starList[i].name = "star_" + (i+1);
		}
	}

	private void UpdateStar()
	{
		// starTotal must not exceed the three clones, and InitStar must have run before any star
		// is due, because starList is indexed directly.
		if(starCount < stageManager.starTotal) {
			starTimer += Time.deltaTime;
			if( starTimer > starDiray) {
				if(!starList[starCount].activeSelf) {
					starList[starCount].SetActive(true);
				}

				if( !SaveData.instance.data.muteFlag)
				starList[starCount].GetComponentInChildren<AudioSource>().Play();
				starCount++;
				starTimer = 0;
			}
		} 
		// wakuTimer runs independently of the star reveals, and InitStar does not reset it.
		if( !starWaku.activeSelf) {
			wakuTimer += Time.deltaTime;
			if(wakuTimer > starDiray) {
				starWaku.SetActive(true);
			}

		}
	}
}
