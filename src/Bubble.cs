/*
 * Drives one bubble on the grid: its sprite by type and color, its flight when shot, and its
 * release, fall and swap animations. A shot bubble moves each frame by posMoveX/posMoveY, bounces
 * off side walls at ±240 and, on reaching the top at 290, asks bubbleManager to snap it into the
 * grid. A collision with another bubble is stored in static fields shared by all bubbles;
 * LateUpdate on bubbleManager.nextBubble then consumes them and snaps, recolors or releases the
 * hit bubble. Release and fall tweens run through iTween and call back into this object to hide it
 * and reset its sprites.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Bubble : MonoBehaviour {

	public BubbleManager bubbleManager;
    /// <summary>
    /// Index into bubbleManager.bubbleAttributeList; set through SetType so bubbleColor stays
    /// within that type's sprite names.
    /// </summary>
    [HideInInspector] public int type = 0;
    [HideInInspector] public int bubbleColor = 0;
    [HideInInspector] public AudioSource fallSound;
    [HideInInspector] public Status status = Status.Wait;
    [HideInInspector] public bool isRight = false;
    [HideInInspector] public bool isSameLine = false;
	public bool checkFlag = false;
	public bool sameColorFlag = false;
	public bool breakCheckFlag = false;
    public bool diamondFlag = false;

    public bool randomFlag = false;
    public bool randomBaseFlag = false; // randomのもととなったか
    public bool randomBotherFlag = false; // randomの妨害が出来るか

    public int timeLimit = 0;
    /// <summary>
    /// The first entry is the upper bound of the random face timer offset picked in Start.
    /// </summary>
    private static float[] faceAnimationTimes = { 7.0f, 0.5f };
    private static string[] faceAnimationSpriteNameKeys = { 
        "block_1_", "block_2_", "block_3_", "block_4_", "block_5_", "block_16_", "block_19_", "block_20_", "block_21_", };
    private float faceAnimationTimer = 0.0f;

    [HideInInspector] public Release releaseType = Release.Normal;
    [HideInInspector] public bool releaseFlag = false;
    /// <summary>
    /// Durations in seconds of the release, fall and swap tweens.
    /// </summary>
    private static float bubbleReleaseTime = 0.2f;
    private static float bubbleFallTime = 3.0f;
    private static float bubbleSwapTime = 0.5f;
    [HideInInspector] public bool soundFlag = false;

    private static Vector3 pos;
    [HideInInspector] public float posMoveX = 0.0f;
    [HideInInspector] public float posMoveY = 0.0f;

    /// <summary>
    /// Shared by every Bubble: OnCollisionEnter on the moving bubble fills these, and LateUpdate on
    /// bubbleManager.nextBubble reads them and clears the flag, so only one pending hit is held at
    /// a time.
    /// </summary>
    static bool hitCollectFlag = false;
    static Bubble collBubble;
    static int collNextBubbleColor;

    [System.Serializable]
    public class Attribute
    {
        public int autoCreateProbability = 0;
        public List<string> spriteNames = new List<string>();
        public bool releasePossible = true;
        public List<Material> particleMaterialList = new List<Material>();
        public List<CallMethod> releaseTweenStartMethodList = new List<CallMethod>();
    }

    public UISprite sprite;
    public UISprite diamondSprite;
    /// <summary>
    /// Argument tables reused for each iTween call; they are cleared first because Hashtable.Add
    /// throws on a key that already exists.
    /// </summary>
    Hashtable tweenMovetable = new Hashtable();
    Hashtable tweenScaletable = new Hashtable();
    Hashtable tweenRotatetable = new Hashtable();

    public int indexX {get; set;}
    public int indexY { get; set; }

    public void ChangeBubbleColor(int color)
    {
        bubbleColor = color;
        // With no sprite names the tint is Color.white*0, all zeros including alpha, so the sprite
        // is invisible.
        if (bubbleManager.bubbleAttributeList[type].spriteNames.Count == 0)
        {
            sprite.color = Color.white * 0.0f;
        }
        else if (bubbleManager.bubbleAttributeList[type].spriteNames.Count > color)
        {

            sprite.spriteName = bubbleManager.bubbleAttributeList[type].spriteNames[color];
            sprite.color = Color.white * 1.0f;
        }
        else
        {
            // 概要 ・・・ 原因不明でコアのデータが足りてない時があるので、とりあえず仮で置いておく
            sprite.spriteName = bubbleManager.bubbleAttributeList[type].spriteNames[0];
            sprite.color = Color.white * 1.0f;
        }
    }
    public int stoneLife { get; set; }

    // Use this for initialization
    void Start () {
        // A random start offset keeps bubbles from running the face timer in step.
        faceAnimationTimer = UnityEngine.Random.Range(0.0f, faceAnimationTimes[0]);
    }
	
	// Update is called once per frame
	void Update () {
	    // While bubbleManager.stopFlag is set, neither the landing sound nor shot motion happens.
	    if (bubbleManager.stopFlag)
        {
            return;
        }
        
        switch (status)
	    {
            case Status.Fall:
                if (!SaveData.instance.data.muteFlag && soundFlag)
                {
                    // The sprite moves in local space under this transform, so this fires once it
                    // is within 10 units of the -305 floor the fall tween aims for; the tiny
                    // random delay spreads out sounds of bubbles landing together.
                    if (!fallSound.isPlaying && sprite.transform.localPosition.y <= (-295.0f - transform.localPosition.y))
                    {
                        fallSound.PlayDelayed(UnityEngine.Random.Range(0.0f, 0.01f));
                    }
                }
                break;
            case Status.Shot:
                // While a hit is pending the bubble stops moving, so LateUpdate snaps it where it
                // touched.
                if (hitCollectFlag) break;
                transform.localPosition += new Vector3(posMoveX * Time.smoothDeltaTime,
                        posMoveY * Time.smoothDeltaTime, 0);
                // The left edge (center minus half a cell) passed the wall at -240: the overshoot
                // is added back twice, mirroring the bubble off the wall, and X velocity flips.
                // E.g. edge at -250 moves right by 20 to -230.
                if (transform.localPosition.x - bubbleManager.bubbleOffsetX / 2 < -240.0f)
                {
                    transform.localPosition += new Vector3((-240.0f - (transform.localPosition.x - bubbleManager.bubbleOffsetX / 2)) * 2, 0, 0);
                    posMoveX = -posMoveX;
                }
                else if (transform.localPosition.x + bubbleManager.bubbleOffsetX / 2 > 240.0f)
                {
                    transform.localPosition += new Vector3((240.0f - (transform.localPosition.x + bubbleManager.bubbleOffsetX / 2)) * 2, 0, 0);
                    posMoveX = -posMoveX;
                }

                // Reaching the ceiling at 290 ends the flight even without a collision.
                if (transform.localPosition.y + bubbleManager.bubbleOffsetY / 2 >= 290.0f)
                {
                    if (!bubbleManager.starBubbleFlag)
                    {
                        // ブロックのX位置
                        int indexX;
                        int indexY = -1;
                        // Row -1 is odd, so Mathf.Abs(indexY)%2 = 1 and columns are measured with
                        // a half-cell shift. E.g. base x -220, cell 40, bubble x 15:
                        // (15+220-20)/40 = 5.375, truncated to column 5, whose center is
                        // -220+200+20 = 0; 15 > 0 so isRight is true.
                        indexX = (int)((transform.localPosition.x - bubbleManager.bubbleBase.transform.localPosition.x - (bubbleManager.bubbleOffsetX / 2) * (Mathf.Abs(indexY) % 2)) / bubbleManager.bubbleOffsetX);
                        float offsetX = bubbleManager.bubbleBase.transform.localPosition.x + bubbleManager.bubbleOffsetX * indexX + (bubbleManager.bubbleOffsetX / 2) * (Mathf.Abs(indexY) % 2);
                        bool isRight = false;
                        if (transform.localPosition.x > offsetX)
                        {
                            isRight = true;
                        }
                        bubbleManager.correctBubble(indexX, indexY, false, isRight);
                    }
                    else
                    {
                        // With the star flag there is no snapping; the flag is cleared and the
                        // manager's release check and next-bubble particle start instead.
                        bubbleManager.starBubbleFlag = false;
                        bubbleManager.releaseCheckFlag = true;
                        bubbleManager.notExplosionTime = 2;
                        bubbleManager.playParticleNextBubble();
                    }
                    // Removing the Rigidbody ends physics on the bubble, so it raises no further
                    // collisions.
                    Destroy(gameObject.GetComponent<Rigidbody>());
                    
                }
                break;
        }
    }

	public void SetType(int type)
	{
        this.type = type;
        // Keeps the current color unless the new type has too few sprite names, in which case
        // color 0 is used.
        if (bubbleManager.bubbleAttributeList[type].spriteNames.Count <= bubbleColor)
        {
            bubbleColor = 0;
        }
		ChangeBubbleColor(bubbleColor);
	}

    /// <summary>
    /// ブロックのタイプをランダムに変更します
    /// </summary>
    public void TypeRandom()
    {
        // Type 0 is the default; each type with nonzero autoCreateProbability p then wins with
        // chance 1/p (int Range(0, p) excludes p), and a later win overrides an earlier one. E.g.
        // p = 4 gives 1 in 4.
        SetType(0);
        for (int i = 0; i < bubbleManager.bubbleAttributeList.Count; i++)
        {
            if (bubbleManager.bubbleAttributeList[i].autoCreateProbability != 0
                && UnityEngine.Random.Range(0, bubbleManager.bubbleAttributeList[i].autoCreateProbability) == 0)
            {
                SetType(i);
            }
        }
    }

    void OnTriggerEnter(Collider collider)
	{
        // Only a moving bubble reacts; bubbles at rest have zero velocity.
        if (posMoveX == 0 && posMoveY == 0)
        {
            return;
        }

        Bubble tempBubble = collider.gameObject.GetComponent<Bubble>();
		// Passing through a bubble on the TransparentBubble layer releases it at its grid cell,
		// then runs checkCeilingAll.
		if (tempBubble != null && tempBubble.gameObject.layer == LayerMask.NameToLayer("TransparentBubble"))
		{
			bubbleManager.releaseBubbleOne(tempBubble.indexX, tempBubble.indexY);
			bubbleManager.checkCeilingAll();
		}
	}

    void LateUpdate()
    {
        // LateUpdate comes after the frame's physics callbacks, and only the bubble in flight
        // handles the hit stored by OnCollisionEnter.
        if (hitCollectFlag && this == bubbleManager.nextBubble)
        {
            hitCollectFlag = false;
            posMoveX = 0;
            posMoveY = 0;
            // With the star flag the hit bubble is marked for a normal release and moved to the
            // FallBubble layer, then the ceiling and release checks start.
            if (bubbleManager.starBubbleFlag)
            {
                bubbleManager.starBubbleFlag = false;
                collBubble.releaseFlag = true;
                collBubble.releaseType = Bubble.Release.Normal;
                collBubble.gameObject.layer = LayerMask.NameToLayer("FallBubble");
                bubbleManager.CheckCeilingStart();
                bubbleManager.releaseCheckFlag = true;
                bubbleManager.notExplosionTime = 2;
                bubbleManager.playParticleNextBubble();
            }
            else if (collBubble.bubbleColor == 13)
            {
                // For a hit bubble whose color is 13 the shot does not attach: the hit bubble
                // takes the shot's color, its collider radius becomes 20, the same cell in
                // fallBubbles is recolored, and a match check starts from that cell.
                collBubble.ChangeBubbleColor(collNextBubbleColor);
                ((SphereCollider)collBubble.transform.GetComponent("SphereCollider")).radius = 20;
                bubbleManager.fallBubbles[collBubble.indexY, collBubble.indexX].ChangeBubbleColor(collNextBubbleColor);
				bubbleManager.playParticle(collBubble.indexX, collBubble.indexY);
                
                // Grids are indexed [row, column]; a randomBother bubble at that cell loses that
                // role, leaves randomBotherBubbles and has its diamond sprite hidden.
                if (bubbleManager.bubbles[collBubble.indexY, collBubble.indexX].randomBotherFlag)
                {
                    bubbleManager.randomBotherBubbles.Remove(bubbleManager.bubbles[collBubble.indexY, collBubble.indexX]);
                    bubbleManager.bubbles[collBubble.indexY, collBubble.indexX].randomBotherFlag = false;
                    if (bubbleManager.bubbles[collBubble.indexY, collBubble.indexX].diamondSprite.gameObject.activeSelf)
                    {
                        bubbleManager.bubbles[collBubble.indexY, collBubble.indexX].diamondSprite.gameObject.SetActive(false);
                    }
                   
                }
				bubbleManager.checkBubbleStart(collBubble.indexX, collBubble.indexY);
            }
            else
            {
                // Otherwise the shot snaps next to the hit bubble, using the row and side data
                // stored on it.
                bubbleManager.correctBubble(collBubble.indexX, collBubble.indexY, collBubble.isSameLine, collBubble.isRight);
            }
            Destroy(gameObject.GetComponent<Rigidbody>());
        }
    }

    void OnCollisionEnter (Collision collision)
    {
        if (posMoveX == 0 && posMoveY == 0)
        {
            return;
        }
        
        // collBubble is static and overwritten on every contact; hitCollectFlag is set only when
        // the other object is a Bubble, and the shot's own color is kept for the recolor case.
        collBubble = collision.gameObject.GetComponent<Bubble>();
        if (collBubble != null)
        {
            hitCollectFlag = true;
            collNextBubbleColor = bubbleColor;
            if (!SaveData.instance.data.muteFlag && soundFlag)
            {
                fallSound.Play();
            }
        }
    }

    void InitRelease()
    {
    }

	/// <summary>
	/// Scales the sprite to half over bubbleReleaseTime while rotating it to a random z in [-180,
	/// 180) over 0.1 s less; ReleaseTweenEnd runs when the scale tween completes.
	/// </summary>
	public void ReleaseTweenStart()
	{
		//iTweenでティック
		tweenScaletable.Clear();
		tweenRotatetable.Clear();

		tweenScaletable.Add("x", 0.5f);
		tweenScaletable.Add("y", 0.5f);
		tweenScaletable.Add("islocal", true);
		tweenScaletable.Add("easetype", iTween.EaseType.easeInOutCubic);
		tweenScaletable.Remove("time");
		tweenScaletable.Add("time", bubbleReleaseTime);
		tweenScaletable.Add("oncomplete", "ReleaseTweenEnd");
		tweenScaletable.Add("oncompletetarget", gameObject);
		iTween.ScaleTo(sprite.gameObject, tweenScaletable);
		

		tweenRotatetable.Add("easetype", iTween.EaseType.easeInOutCubic);
		tweenRotatetable.Add("islocal", true);
		tweenRotatetable.Remove("z");
		tweenRotatetable.Remove("time");
		tweenRotatetable.Add("z", UnityEngine.Random.Range(-180, 180));
		tweenRotatetable.Add("time", bubbleReleaseTime - 0.1f);

		iTween.RotateTo(sprite.gameObject, tweenRotatetable);


        if (!SaveData.instance.data.muteFlag && soundFlag)
        {
            bubbleManager.crashSound.Play();
        }
		
	}

	void ReleaseTweenEnd()
	{
		status = Bubble.Status.Wait;
		
		// DestroyImmediate removes the iTween at once, so the object carries no running tween if
		// activated again.
		if (gameObject.activeSelf == true)
		{
			gameObject.SetActive(false);
		}
		if (sprite.GetComponent<iTween>() != null)
		{
			DestroyImmediate(sprite.GetComponent<iTween>());
		}
		sprite.transform.localPosition = Vector3.zero;
		sprite.transform.localEulerAngles = Vector3.zero;
		// Scale is restored from the bubbleBase template's sprite rather than a constant.
		sprite.transform.localScale = bubbleManager.bubbleBase.sprite.transform.localScale;
	}
	
	public void FallTweenStart()
	{
		// Setting Fall lets Update play the landing sound.
		status = Bubble.Status.Fall;

		//iTweenでティック
		tweenMovetable.Clear();
		tweenMovetable.Add("easetype", iTween.EaseType.easeOutBounce);
		tweenMovetable.Add("islocal", true);
		tweenMovetable.Remove("y");
		tweenMovetable.Remove("time");
		// The target is in the sprite's local space, so the sprite ends at y -305 relative to the
		// bubble's parent; e.g. a bubble at y 100 moves its sprite to local -405.
		tweenMovetable.Add("y", (-305.0f) - transform.localPosition.y);
		tweenMovetable.Add("speed", 150f);
		tweenMovetable.Add("time", bubbleFallTime);
		tweenMovetable.Add("oncomplete", "FallTweenEnd");
		tweenMovetable.Add("oncompletetarget", gameObject);
		iTween.MoveTo(sprite.gameObject, tweenMovetable);
        // A visible diamond falls with the same table.
        if(diamondSprite.gameObject.activeSelf)
            iTween.MoveTo(diamondSprite.gameObject, tweenMovetable);
	}
	
	void FallTweenEnd()
	{
        if (!SaveData.instance.data.muteFlag && soundFlag)
        {
            bubbleManager.crashSound.Play();
        }

		// Particles play at the bubble's grid cell on landing, before it is hidden.
		bubbleManager.playParticle(indexX, indexY);

		if (gameObject.activeSelf == true)
		{
			gameObject.SetActive(false);
		}
		if (sprite.GetComponent<iTween>() != null)
		{
			DestroyImmediate(sprite.GetComponent<iTween>());
		}
        if (diamondSprite.GetComponent<iTween>() != null)
        {
            DestroyImmediate(diamondSprite.GetComponent<iTween>());
        }

		// Both sprites are reset so the object looks as at rest when next activated.
		sprite.transform.localPosition = Vector3.zero;
		sprite.transform.localEulerAngles = Vector3.zero;
		sprite.transform.localScale = Vector3.one;
        diamondSprite.transform.localPosition = Vector3.zero;
        diamondSprite.transform.localEulerAngles = Vector3.zero;
        diamondSprite.transform.localScale = bubbleManager.bubbleBase.diamondSprite.transform.localScale;
	}

	/// <summary>
	/// Slides only the sprite to local (x, y) over bubbleSwapTime; the bubble's own transform stays
	/// put.
	/// </summary>
	public void SwapTweenStart(float x, float y)
	{
		//iTweenでティック
		tweenMovetable.Clear();
		tweenMovetable.Add("easetype", iTween.EaseType.easeOutCubic);
		tweenMovetable.Add("islocal", true);
		tweenMovetable.Remove("x");
		tweenMovetable.Remove("y");
		tweenMovetable.Remove("time");

		tweenMovetable.Add("x", x);
		tweenMovetable.Add("y", y);
		tweenMovetable.Add("time", bubbleSwapTime);
		tweenMovetable.Add("oncomplete", "SwapTweenEnd");
		tweenMovetable.Add("oncompletetarget", gameObject);
		iTween.MoveTo(sprite.gameObject, tweenMovetable);
	}

	void SwapTweenEnd()
	{
	}
	
	public void SwapTweenStop()
	{
		// Cancels the swap tween and snaps the sprite back onto the bubble's position.
		if (sprite.GetComponent<iTween>() != null)
		{
			DestroyImmediate(sprite.GetComponent<iTween>());
		}
		sprite.transform.localPosition = Vector3.zero;
	}

	public void deleteDiamond()
	{
		diamondSprite.gameObject.SetActive(false);
	}

    /// <summary>
    /// ブロックの利用状態
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// 待機
        /// </summary>
        Wait,
        /// <summary>
        /// 押し出される
        /// </summary>
        Swap,
        /// <summary>
        /// 発射される
        /// </summary>
        Shot,
        /// <summary>
        /// 落下
        /// </summary>
        Fall
    }

    /// <summary>
    /// リリース時の動作
    /// </summary>
    public enum Release
    {
        /// <summary>
        /// 通常
        /// </summary>
        Normal,
        /// <summary>
        /// 落下
        /// </summary>
        Fall,
        /// <summary>
        /// Stoneの解放
        /// </summary>
        Stone,
        /// <summary>
        /// カラフル化
        /// </summary>
        Colorful,
        /// <summary>
        /// カラフル化と落下
        /// </summary>
        ColorfulFall
    }
}
