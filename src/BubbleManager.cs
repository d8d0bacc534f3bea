/*
 * Builds and runs the grid of a bubble-shooting board. CreateBubbles fills a row-offset
 * (hexagonal) grid from a stage string, or with random colors. Each frame, Update reads touch
 * input to aim, draws a dotted guide line of pooled bubbles that can bounce off walls, and fires
 * the shot bubble. When a shot lands, correctBubble picks the grid cell, then checkBubbleStart
 * flood-fills same-colored neighbours, applies special-block effects and marks bubbles with
 * releaseFlag and releaseType. The next Update consumes those marks in updateRelease: it animates
 * removals through the parallel fallBubbles grid, recounts colors in bubbleNum and refills the
 * shooter from colors still on the board.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleSQL;

/// <summary>
/// Grid cells are addressed as bubbles[row, column]. Odd rows are shifted right by half a cell, so
/// each cell's six neighbours depend on row parity. A grid slot is never destroyed: an inactive
/// GameObject means an empty cell.
/// </summary>
public class BubbleManager : MonoBehaviour {

	/// <summary>
	/// Template cloned for every grid, fall, guide-line and shooter bubble. Its localPosition is
	/// the centre of cell (0,0), and CreateBubbles deactivates it once all clones exist.
	/// </summary>
	public Bubble bubbleBase;			// バブルの雛形
	/// <summary>
	/// Grid width. Stage strings are read at index column + row * bubbleTotalX, so each stage
	/// string must hold bubbleTotalX characters per row.
	/// </summary>
	public int bubbleTotalX;			// バブルのX列
	public int bubbleTotalY;			// バブルのY列
	/// <summary>
	/// Only used when the grid is filled randomly: rows at or below this index are hidden, and only
	/// rows above it add to bubbleNum.
	/// </summary>
	public int bubbleUseY;			// バブルのY列使用数
	/// <summary>
	/// Smallest connected same-color group, counting the bubble just placed, that gets released.
	/// For example, 3 means that landing next to two connected matching bubbles clears all three.
	/// </summary>
	public int bubbleReleaseCount;		// バブルの消える連鎖
	public float bubbleOffsetX;			// X軸間隔
	public float bubbleOffsetY;			// Y軸間隔
	public float bubbleCreateHeight;	// バブル生成開始高さ
	/// <summary>
	/// Written into the SphereCollider radius of nextBubble when it is created.
	/// </summary>
	public float nextBubbleRadius;		// ネクストバブルの当たり判定の広さ
	public ParticleSystem particleBase; // errorエフェクトの雛形

	/// <summary>
	/// Number of pooled guide-line bubbles. CreateBubbles overwrites it from the world mode, and
	/// the Reflection item overwrites it again before the pool is allocated.
	/// </summary>
	public int rayBubbleTotal;					// rayが回収するバブルの最大値
	/// <summary>
	/// Flat list of pairs: stage threshold, then guide-line length. The last pair whose threshold
	/// is at or below the current stage wins. For example, with [1,30,10,25], stage 5 gives 30 and
	/// stage 12 gives 25. If no threshold matches, the Inspector value of rayBubbleTotal is kept.
	/// </summary>
	public List<int> rayBubbleStageAndReduce;	// ステージとrayバブルの減る値
	public int rayBubbleTotalDifficult;			// rayが回収するバブルの最大値(ベリーハード)
	public int rayBubbleTotalWednesday;			// rayが回収するバブルの最大値(ウェンズデイ)
	/// <summary>
	/// Multiplied by the world scale of the first guide-line bubble to get the radius of the sphere
	/// casts in updateRay.
	/// </summary>
	public float shootBubbleRadiusCollision;	// ネクストバブルの生成時の当たり判定の大きさ係数
	/// <summary>
	/// Spacing between guide-line dots. On the first segment, dot k sits at (k + 2) offsets from
	/// the shooter, so nothing is drawn right at the shooter.
	/// </summary>
	public float rayBubbleOffset;				// rayバブルの間隔

	/// <summary>
	/// Dot sprites scale by |sin t| (or |cos t|) times this value plus rayBubbleScaleMin, so they
	/// pulse between the minimum and minimum plus this value.
	/// </summary>
	public float rayBubbleScaleMax_Min; // rayの位置でのスケール(最大値と最小値の差)
	public float rayBubbleScaleMin; 	// rayの位置でのスケール(最小値) = rayバブルの最小値
	// ------------------------------------------
	[HideInInspector]
	public Bubble[,] bubbles; 						// バブル群
	[HideInInspector]
	public Bubble[,] fallBubbles; 					// 落ちるバブル群
	[HideInInspector]
	public Bubble nextBubble; 						// 撃つバブル;
	[HideInInspector]
	public Bubble nextBubbleBuff; 					// 撃てなかったときの退出位置に行くバブル
	[HideInInspector]
	public Bubble nextNextBubble;					// 次に撃てるバブル
	[HideInInspector]
	public Bubble[] rayBubbles;						// ray上のバブル群
	[HideInInspector]
	public int[] bubbleNum;							// バブルの色の数
	[HideInInspector]
	public int diamondNum;							// ダイヤモンドの数

	// -------- 共通 ---------
	// particle
	public List<Material> particleMaterials;
	/// <summary>
	/// Separate particle system used only by playParticleNextBubble.
	/// </summary>
	private ParticleSystem nextParticle;
	public Material starBubbleParticleMaterial;
	// delegate
	public List<CallMethod> diamondEndCallMethodList;
	public List<CallMethod> collectFinishCallMethodList;
	public List<CallMethod> shootSuccessCallMethodList;
	public List<CallMethod> initTutorialCallMethodList;
	// audio
	public AudioSource fallFinishSound;
	public AudioSource crashSound;
	// position
	public Vector3 nextBubblePos; 					// 撃つバブルの位置;)
	public Vector3 nextNextBubblePos;				// 次に撃つバブルの位置
	/// <summary>
	/// Set by SwapNextBubble. It is not cleared anywhere in this class.
	/// </summary>
	[HideInInspector]
	public bool swapFlag;							// 次のバブル入れ替えフラグ;
	// ---- ray,particle ----
	private float distance; 						// 現在の角度の最大距離
	/// <summary>
	/// Radius of the sphere casts in updateRay and recursionSphereRay.
	/// </summary>
	private float sphereRadius;						// sphereRayの大きさ
	/// <summary>
	/// Bit masks built from layer names. Bubbles moved to the TargetBubble or FallBubble layers
	/// fall outside layerMaskBubble and are ignored by later casts.
	/// </summary>
	private int layerMaskWall;						// 壁との当たり判定
	private int layerMaskBubble;					// バブルとの当たり判定
	/// <summary>
	/// These three flags classify the sphere-cast hit of the current segment. updateRay and
	/// recursionSphereRay reset them before each segment.
	/// </summary>
	private bool isHitWall;							// rayが壁に当たったかどうか
	private bool isHitRoof;							// rayが壁に当たったかどうか
	private bool isHitBubble;						// rayがバブルに当たったかどうか
	/// <summary>
	/// Index of the next free guide-line dot. It is shared across the first segment, the reflected
	/// segment and every recursive bounce, so together they never use more than rayBubbleTotal
	/// dots.
	/// </summary>
	private int cntRayBubble;						// rayBubblesでrayが進むインデックス
	private int cntRayBubbleBuff;					// rayBubblesでrayが進むインデックス
	/// <summary>
	/// Distance of the current dot from the start of its segment.
	/// </summary>
	private float calcDistance;						// rayで進む距離
	private float rayBubbleScale;					// rayの位置でのスケール
	/// <summary>
	/// How far the last dot of a segment would have run past the segment end. The next segment
	/// starts its dots this much further along, so spacing stays even across a bounce.
	/// </summary>
	private float remainderDistance;				// rotationsphereで進む距離
	/// <summary>
	/// Corrected hit position in local space, built from the sphere-hit distance along the aim
	/// direction.
	/// </summary>
	private Vector3 hitPos; 						// SphereCast補正のために使用
	private RaycastHit hitRay;						// レイの当たり判定
	private RaycastHit hitRaySphere;				// 球状の当たり判定
	private RaycastHit hitRayReflection;			// レイの当たり判定
	private RaycastHit hitRaySphereReflection;		// 球状の当たり判定
	private RaycastHit hitRayRecursion;				// レイの当たり判定
	private RaycastHit hitRaySphereRecursion;		// 球状の当たり判定
	private Ray shootRay;
	private Ray shootRayReflection;
	private Ray shootRayRecursion;
	// ---- shoot ----
	private bool bTouchUp;							// タッチした時のbool;
	private bool bTouch;							// タッチした時のbool;
	private Vector2 direction; 						// rayの方向ベクトル
	private Vector2 directionReflect; 				// rayの方向ベクトル
	private Vector2 directionRecursion; 			// rayの方向ベクトル
	private Vector3 touchWorld; 					// タッチ座標のワールド座標
	/// <summary>
	/// True from a valid release of the touch until SetNextBubble runs in the next release pass.
	/// While set, aiming, guide-line drawing and swapping are skipped.
	/// </summary>
	private bool bShoot;							// ballを発射しているか
	private Touch touch;							// タッチステータス;
	/// <summary>
	/// Aim angle in radians from Mathf.Atan2, so 0 points right and PI/2 points straight up.
	/// </summary>
	public float angle; 							// ボールが移動する方向;
	public float angleArchery; 						// 弓が移動する方向;
	/// <summary>
	/// Fraction of PI within which aims near horizontal are refused. For example, 0.1 rejects
	/// angles at or below 18 degrees or at or above 162 degrees. Any downward aim is rejected too,
	/// because Atan2 returns negative angles for it.
	/// </summary>
	public float unforgiveAngle;					// 撃たない角度係数
	public float bubbleSpeed;						// バブルのスピード
	public Archery archery;							// 弓
	// ---- release ----
	[HideInInspector]
	public bool continueFlag;						// rayを再び表示させるフラグ
	private int diamondCheckNum;					// ダイヤモンドのカウント
	/// <summary>
	/// Set when the bubble that was hit has color 20. The placed bubble then takes color 20 and the
	/// same-color flood fill is skipped for that placement.
	/// </summary>
	private bool bInfection;						// 伝染バブル用フラグ
	/// <summary>
	/// Set when the bubble that was hit has color 21. collBubbleX and collBubbleY keep that cell,
	/// so checkGrowthBubble can add bubbles around it after placement.
	/// </summary>
	private bool bGrowth;							// 成長バブル用フラグ
	private int collBubbleX;						// バブルを成長させる用のX座標
	private int collBubbleY;						// バブルを成長させる用のY座標
	[HideInInspector]
	public bool releaseCheckFlag;					// 回収チェックフラグ
	/// <summary>
	/// Set when a shot lands in or is pushed past the last row, or when a color-23 countdown
	/// expires or a color-26 bubble is hit. This class only sets it.
	/// </summary>
	public bool ballUnderMaxFlag;					// ballがminコリジョンに来たかどうか
	// collection
	private int countColor;							// 色の数
	/// <summary>
	/// Color of the bubble just placed. Stones of this base color break, color-12 bubbles are
	/// recolored to it, and the color-19 effect removes every bubble of it.
	/// </summary>
	public int breakColor;							// colorfulで割る色
	private Vector3 pos;							// 位置
	/// <summary>
	/// Scratch value holding bubbleColor minus colorStoneIndex. It is -1 for the colorless stone, 0
	/// to 4 for colored stones, and out of range for everything else.
	/// </summary>
	private int bubbleColor;// 回収するバブルの色
	[HideInInspector]
	public List<Bubble> stoneBubbles = new List<Bubble>();	// 石のバブルが格納されている
	[HideInInspector]
	public List<Bubble> randomBubbles = new List<Bubble>();	// randomのバブルが格納されている
	[HideInInspector]
	public List<Bubble> randomBotherBubbles = new List<Bubble>();	// randomOtherのバブルが格納されている
	[HideInInspector]
	public List<Bubble> timeLimitBubbles = new List<Bubble>();	// timeLimitのバブルが格納されている
	[HideInInspector]
	public List<Bubble> normalBubbles = new List<Bubble>();	// 通常のバブルが格納されている
	// othre
	public List<Bubble.Attribute> bubbleAttributeList = new List<Bubble.Attribute>();
	[HideInInspector]
	public bool firstCreate = true;
	/// <summary>
	/// One particle system per grid cell at index row * bubbleTotalX + column. They are created in
	/// the same row-major pass as fallBubbles, so the indexes line up.
	/// </summary>
	private List<ParticleSystem> particleList = new List<ParticleSystem>();// エフェクトのリストを格納
	/// <summary>
	/// Colors 0 to 4 are the ordinary colors, and the only ones offered to the shooter.
	/// </summary>
	private int normalBubbleNum = 5;
	/// <summary>
	/// Colored stones use color indices 7 to 11. Subtracting 7 gives their base color 0 to 4, and
	/// the colorless stone 6 gives -1.
	/// </summary>
	private int colorStoneIndex = 7;
	/// <summary>
	/// A color index is a position in this list: ChangeBubbleColor takes it, bubbleNum is sized
	/// from its count, and the particle materials must follow the same order.
	/// </summary>
	private List<string> spriteNames = new List<string>
	{
		"block_1_1",	//0
		"block_2_1",	//1
		"block_3_1",	//2
		"block_4_1",	//3
		"block_5_1",	//4
		"block_7_1",	//5
		"block_8_1",	//6
		"block_9_1",	//7
		"block_10_1",	//8
		"block_11_1",	//9
		"block_12_1",	//10
		"block_14_1",	//11
		"block_15_1",	//12
		"block_17_1",	//13
		"block_16_1",	//14
		"block_18_1",	//15
		"block_19_1",	//16
		"block_20_1",	//17
		"block_21_1",	//18
		"block_22_1",	//19
		"block_23_1",	//20
		"block_24_1",	//21
		"block_27_1",	//22
		"block_28_1",	//23
		"block_31_1",	//24
		"block_32_1",	//25
		"block_28_1",	//26
		"block_29_1",	//27
		"block_30_1",	//28
	};
	/// <summary>
	/// Cracked stone sprites, indexed by stone color minus colorStoneIndex plus 1. The colorless
	/// stone 6 maps to entry 0, and colored stones 7 to 11 map to entries 1 to 5.
	/// </summary>
	private List<string> spriteBreakStoneNames = new List<string>
	{
		"block_8_2",	//5
		"block_9_2",	//6
		"block_10_2",	//7
		"block_11_2",	//8
		"block_12_2",	//9
		"block_14_2",	//10
	};
	/// <summary>
	/// Stage codes handed to SetOtherBlock when a random obstacle is rolled.
	/// </summary>
	private char[] randomBotherBubblesChar = {
		'0',
		'z',
		'&',
		'%',
		';',
		'<',
		'>'
	};
	/// <summary>
	/// Stage codes one of which replaces a color-22 block when it breaks.
	/// </summary>
	private char[] treasureBubblesChar = {
			'w', 
			'v', 
			'~', 
			'|', 
			'=', 
			's'
	};
	/// <summary>
	/// Indexed by Item value: Bomb gives 'w', AllColor gives 'v' and SameColor gives '='.
	/// Reflection has no entry and is handled separately in SetItem.
	/// </summary>
	private char[] itemBubblesChar = {
		'w', 
		'v', 
		'=', 
	};

	private Vector3 touchPos = Vector3.zero;							// タッチ座標
	[HideInInspector]
	public int notExplosionTime = -1;	// 爆発を起こさない時間

	[HideInInspector]
	public bool stopFlag;
	[HideInInspector]
	public bool stopGearFlag;

	/// <summary>
	/// Points handed to bubbleReleaseFuncs through this field rather than an argument, so listeners
	/// must read it during the callback.
	/// </summary>
	public int addScoreValue;
	/// <summary>
	/// Blocks SwapNextBubble. It is not cleared in this class.
	/// </summary>
	public bool starBubbleFlag;
	
	/// <summary>
	/// True when the shot must go into the row below the bubble it hit, false once an empty side
	/// cell on the same row was chosen.
	/// </summary>
	private bool bBothSideUse = true;	// どちらともendFlagがつけられていた場合は使う
	
	/// <summary>
	/// The order matters: itemUseFlag and itemBubblesChar are indexed by these values, and Max is
	/// the item count.
	/// </summary>
	public enum Item
	{
		Bomb,
		AllColor,
		SameColor,
		Reflection,
		Max
	}

	public GameObject Bubble5Left;

	/// <summary>
	/// Static, so the flags outlive this component. SetItemUseFlag sets them, and SetItem reads and
	/// clears them while the stage is created.
	/// </summary>
	public static bool[] itemUseFlag = new bool[(int)Item.Max];

	/// <summary>
	/// Guide-line length used instead of rayBubbleTotal when the Reflection item is active.
	/// </summary>
	public int rayBubblerayBubbleTotalReflection;
	/// <summary>
	/// When true, the guide line keeps drawing dots along bounced segments. Otherwise only the
	/// first segment gets dots.
	/// </summary>
	public bool reflectFlag;
	
	// デリゲート
	public List<System.Action> bubbleReleaseFuncs = new List<System.Action>();
	
	public void Init()
	{
		// Clears both stop flags, so Update runs fully again.
		InitStop();
	}

	// Use this for initialization
	void Start () {
		// Builds the board once when the component starts.
		CreateBubbles();
	}

	/// <summary>
	/// キャラクターのバブルの設定
	/// </summary>
	public void CreateBubbles() {

		// スプライトと色付きマテリアルを設定
		if (bubbleBase == null) {
			return;
		}

		// On the first build, one attribute pairs every sprite name with the particle material at
		// the same index, so particleMaterials needs at least spriteNames.Count entries.
		if (firstCreate) {
			bubbleNum = new int[spriteNames.Count]; // バブル電池

			Bubble.Attribute bubbleAttribute = new Bubble.Attribute();
			for (int i = 0; i < spriteNames.Count; i++) {
				bubbleAttribute.spriteNames.Add(spriteNames[i]);
				bubbleAttribute.particleMaterialList.Add(particleMaterials[i]);
				bubbleNum[i] = 0;
			}
			bubbleAttributeList.Add(bubbleAttribute);
		}

		int stageNo = WorldManager.GetStageNumber();
		string[] stageData = WorldManager.GetStageData();

		// Picks the guide-line length for the mode. Any mode not listed keeps the Inspector value.
		// The Reflection item can still replace it later in SetItem.
		if (WorldManager.worldMode == WorldManager.Mode.Normal) {
			for (int i = 0; i < rayBubbleStageAndReduce.Count; i += 2) {
				if (stageNo >= rayBubbleStageAndReduce[i])
					rayBubbleTotal = rayBubbleStageAndReduce[i + 1];
			}
		} else if (WorldManager.worldMode == WorldManager.Mode.Difficult) {
			rayBubbleTotal = rayBubbleTotalDifficult;
		} else if (WorldManager.worldMode == WorldManager.Mode.Wednesday ||
				WorldManager.worldMode == WorldManager.Mode.Event1) {
			rayBubbleTotal = rayBubbleTotalWednesday;
		}
		// バブル配列を初期化
		if (bubbles == null) {
			bubbles = new Bubble [bubbleTotalY, bubbleTotalX];
		}

		if (fallBubbles == null) {
			fallBubbles = new Bubble [bubbleTotalY, bubbleTotalX];
		}

		// A stage number of -1 is normalized to 1 and written back. The stage string was already
		// fetched above, though, so the lookup below indexes it with stage 1.
		if (stageNo == -1) {
			stageNo = 1;
			WorldManager.SetStageNumber(stageNo);
		}

		diamondNum = 0;
		for (int i = 0; i < bubbleTotalY; i++) {
			for (int j = 0; j < bubbleTotalX; j++) {

				// バブルを初期化
				if (bubbles[i, j] == null) {
					// The name encodes row then column, and the Bubble layer makes the cell
					// visible to the guide-line casts.
					bubbles[i, j] = ((GameObject)Instantiate (bubbleBase.gameObject)).GetComponent<Bubble>();
					bubbles[i, j].transform.parent = bubbleBase.transform.parent;
					bubbles[i, j].name = "Bubble" + i + "_" + j;
					bubbles[i, j].gameObject.layer = LayerMask.NameToLayer("Bubble");
				}
				// 落ちるバブルを初期化
				if (fallBubbles[i, j] == null) {
					fallBubbles[i, j] = ((GameObject)Instantiate (bubbleBase.gameObject)).GetComponent<Bubble>();
					fallBubbles[i, j].transform.parent = bubbleBase.transform.parent;
					fallBubbles[i, j].name = "FallBubble" + i + "_" + j;
					fallBubbles[i, j].gameObject.layer = LayerMask.NameToLayer("FallBubble");
					fallBubbles[i, j].fallSound = Instantiate(fallFinishSound) as AudioSource;
					fallBubbles[i, j].fallSound.transform.parent = fallBubbles[i, j].transform;
					// The fall copies lose their colliders, so they never block casts or take part
					// in collisions while animating.
					Destroy(fallBubbles[i, j].gameObject.GetComponent<SphereCollider>()); // コライダ削除
					// Particles are created only together with a new fall copy, so particleList
					// fills in the same row-major order as the grid.
					particleList.Add (((GameObject)Instantiate (particleBase.gameObject)).GetComponent<ParticleSystem>());
					particleList [i * bubbleTotalX + j].transform.parent = particleBase.transform.parent;
					particleList[i * bubbleTotalX + j].name = "Particle" + i + "_" + j;
				}

				// バブルの位置を初期化
				pos = bubbles[i, j].transform.localPosition;
				// Cell position: column times offsetX, plus half an offset on odd rows, and rows
				// going down by offsetY. With offsetX 40, cell (row 1, column 2) sits 100 right of
				// the template and cell (row 2, column 2) sits 80 right.
				pos.x = bubbleBase.transform.localPosition.x + bubbleOffsetX * j + bubbleOffsetX / 2 * (i % 2);
				pos.y = bubbleBase.transform.localPosition.y - bubbleOffsetY * i;
				bubbles[i, j].transform.localPosition = pos;
				bubbles[i, j].transform.localScale = bubbleBase.transform.localScale;
				bubbles[i, j].sprite.transform.localEulerAngles = Vector3.zero;
				bubbles[i, j].releaseFlag = false;
				bubbles[i, j].status = Bubble.Status.Wait;
				bubbles[i, j].releaseType = Bubble.Release.Normal;
				bubbles[i, j].indexX = j;
				bubbles[i, j].indexY = i;
				if (firstCreate) {
					bubbles[i, j].SetType(0);
				}

				// 落ちるバブルの位置を初期化
				fallBubbles[i, j].transform.localPosition = pos;
				fallBubbles[i, j].transform.localScale = bubbleBase.transform.localScale;
				fallBubbles[i, j].sprite.transform.localEulerAngles = Vector3.zero;
				fallBubbles[i, j].releaseFlag = false;
				fallBubbles[i, j].status = Bubble.Status.Wait;
				fallBubbles[i, j].indexX = j;
				fallBubbles[i, j].indexY = i;
				if (fallBubbles[i, j].gameObject.activeSelf) {
					fallBubbles[i, j].gameObject.SetActive(false);
				}

				// バブルの色を初期化
				if (stageNo != -1 && firstCreate) {
					// Grid strings sit at odd indexes of the stage data: stage 3 reads entry 5.
					// The character for a cell is at column + row * bubbleTotalX.
					char data = stageData[(stageNo - 1) * 2 + 1][j + (i * bubbleTotalX)];
					// '-' leaves the cell empty.
					if (data == '-') {
						if (bubbles[i, j].gameObject.activeSelf) {
							bubbles[i, j].gameObject.SetActive(false);
						}
					} else if (data >= '1' && data <= '5') {
						bubbles[i, j].ChangeBubbleColor(int.Parse(data.ToString()) - 1);
						bubbleNum[bubbles[i, j].bubbleColor] ++;
						if (!bubbles[i, j].gameObject.activeSelf) {
							bubbles[i, j].gameObject.SetActive(true);
						}
						if (bubbles[i, j].diamondSprite.gameObject.activeSelf) {
							bubbles[i, j].diamondSprite.gameObject.SetActive(false);
						}
						normalBubbles.Add(bubbles[i, j]);
					} else if (data >= 'a' && data <= 'e') {
						bubbles[i, j].ChangeBubbleColor(data - 'a');
						bubbleNum[bubbles[i, j].bubbleColor] ++;
						diamondNum++;
						bubbles[i, j].diamondFlag = true;
						if (!bubbles[i, j].gameObject.activeSelf) {
							bubbles[i, j].gameObject.SetActive(true);
						}
						if (!bubbles[i, j].diamondSprite.gameObject.activeSelf) {
							bubbles[i, j].diamondSprite.gameObject.SetActive(true);
						}
					} else if (data >= 'f' && data <= 'j') {
						bubbles[i, j].ChangeBubbleColor(data - 'f' + colorStoneIndex);
						bubbleNum[bubbles[i, j].bubbleColor - colorStoneIndex] ++;
						bubbleNum[bubbles[i, j].bubbleColor] ++;
						if (!bubbles[i, j].gameObject.activeSelf) {
							bubbles[i, j].gameObject.SetActive(true);
						}
						if (bubbles[i, j].diamondSprite.gameObject.activeSelf) {
							bubbles[i, j].diamondSprite.gameObject.SetActive(false);
						}
						bubbles[i, j].stoneLife = 2;
						stoneBubbles.Add(bubbles[i, j]);
					} else if (data >= 'k' && data <= 'o') {
						bubbles[i, j].ChangeBubbleColor(data - 'k' + colorStoneIndex);
						bubbleNum[bubbles[i, j].bubbleColor - colorStoneIndex] ++;
						bubbleNum[bubbles[i, j].bubbleColor] ++;
						if (!bubbles[i, j].gameObject.activeSelf) {
							bubbles[i, j].gameObject.SetActive(true);
						}
						if (bubbles[i, j].diamondSprite.gameObject.activeSelf) {
							bubbles[i, j].diamondSprite.gameObject.SetActive(false);
						}
						bubbles[i, j].stoneLife = 1;
						bubbles[i, j].sprite.spriteName = spriteBreakStoneNames [bubbles[i, j].bubbleColor - colorStoneIndex + 1];
						stoneBubbles.Add(bubbles[i, j]);
					} else if (data == '+') {
						bubbles[i, j].ChangeBubbleColor(6);
						if (!bubbles[i, j].gameObject.activeSelf) {
							bubbles[i, j].gameObject.SetActive(true);
						}
						if (bubbles[i, j].diamondSprite.gameObject.activeSelf) {
							bubbles[i, j].diamondSprite.gameObject.SetActive(false);
						}
						bubbleNum[bubbles[i, j].bubbleColor] ++;
						bubbles[i, j].stoneLife = 2;
						stoneBubbles.Add(bubbles[i, j]);
					}  else if (data == 'x') {
						bubbles[i, j].ChangeBubbleColor(6);
						if (!bubbles[i, j].gameObject.activeSelf) {
							bubbles[i, j].gameObject.SetActive(true);
						}
						if (bubbles[i, j].diamondSprite.gameObject.activeSelf) {
							bubbles[i, j].diamondSprite.gameObject.SetActive(false);
						}
						bubbleNum[bubbles[i, j].bubbleColor] ++;
						bubbles[i, j].stoneLife = 1;
						bubbles[i, j].sprite.spriteName = spriteBreakStoneNames [bubbles[i, j].bubbleColor - colorStoneIndex + 1];
						stoneBubbles.Add(bubbles[i, j]);
					}else if (data == '*') {
						bubbles[i, j].ChangeBubbleColor(5);
						if (!bubbles[i, j].gameObject.activeSelf) {
							bubbles[i, j].gameObject.SetActive(true);
						}
						if (bubbles[i, j].diamondSprite.gameObject.activeSelf) {
							bubbles[i, j].diamondSprite.gameObject.SetActive(false);
						}
						bubbleNum[bubbles[i, j].bubbleColor] += 1;
					} else {
						// Every other code goes to SetOtherBlock. An unknown code only resets the
						// cell's overlay scale and layer.
						SetOtherBlock(data, j, i);
					}
				} else {
					// The random fill draws from every sprite index of the bubble's type, not only
					// the normal colors.
					int spriteNum = bubbleAttributeList[bubbles[i, j].type].spriteNames.Count;
					bubbles[i, j].ChangeBubbleColor(Random.Range(0, spriteNum));
					if (i >= bubbleUseY) {
						if (bubbles[i, j].gameObject.activeSelf) {
							bubbles[i, j].gameObject.SetActive(false);
						}
					} else {
						bubbleNum[bubbles[i, j].bubbleColor] += 1;
					}
					if (fallBubbles[i, j].gameObject.activeSelf) {
						fallBubbles[i, j].gameObject.SetActive(false);
					}
				}
			}
		}

		// エフェクト
		nextParticle = ((GameObject)Instantiate (particleBase.gameObject)).GetComponent<ParticleSystem>();
		nextParticle.transform.parent = particleBase.transform.parent;
		nextParticle.name = "Particle_Next";
		if (bubbleBase.gameObject.activeSelf) {
			bubbleBase.gameObject.SetActive(false);
		}
		if (particleBase.gameObject.activeSelf) {
			particleBase.gameObject.SetActive(false);
		}

		// ステージ情報に照らし合わせて、ランダムブロックの色を抽出
		SetRandomBubbles();
		// アイテム情報に照らし合わせて、ブロックをランダムで変更し、（アイテム使用の際は、ステージ情報のランダムブロックは変更しない）
		SetItem();


		// RayBubbleの生成
		rayBubbles = null;
		if (rayBubbles == null) {
			rayBubbles = new Bubble [rayBubbleTotal];
		}

		// Unused dots start parked at x = -200, hidden and at their largest pulse scale.
		Vector3 rayBubblePos = new Vector3 (-200f, 0f, 0f);

		for (int i = 0; i < rayBubbleTotal; i++) {
			// バブルを初期化
			if (rayBubbles[i] == null) {
				rayBubbles[i] = ((GameObject)Instantiate (bubbleBase.gameObject)).GetComponent<Bubble>();
				rayBubbles[i].transform.parent = bubbleBase.transform.parent;
				rayBubbles[i].name = "RayBubble_" + i;
				rayBubbles[i].gameObject.layer = LayerMask.NameToLayer("RayBubble");
			}

			// ray用バブルの位置を初期化
			rayBubbles[i].transform.localPosition = rayBubblePos;
			rayBubbles[i].transform.localScale = Vector3.one;
			rayBubbles[i].sprite.transform.localEulerAngles = Vector3.zero;
			rayBubbles[i].sprite.transform.localScale = bubbleBase.sprite.transform.localScale * (rayBubbleScaleMax_Min + rayBubbleScaleMin);
			rayBubbles[i].releaseFlag = false;
			rayBubbles[i].status = Bubble.Status.Wait;
			if (rayBubbles[i].gameObject.activeSelf) {
				rayBubbles[i].gameObject.SetActive(false);
			}
			// Dots have no collider, so the casts that place them never hit them.
			Destroy(rayBubbles[i].gameObject.GetComponent<SphereCollider>()); // コライダ削除
		}
		// The bow starts pointing straight up.
		angleArchery = Mathf.PI / 2f;
		// Needs particleList and fallBubbles, so it runs only after the grid loop.
		initPlayParticle();

		// 撃つ用バブルを生成
		nextBubble = ((GameObject)Instantiate (bubbleBase.gameObject)).GetComponent<Bubble>();
		nextBubble.transform.parent = bubbleBase.transform.parent;
		nextBubble.name = "nextBubble";
		// nextBubble gets its own layer. The next-next and buffer copies use FallBubble, which is
		// outside the cast masks.
		nextBubble.gameObject.layer = LayerMask.NameToLayer("NextBubble");
		nextBubble.fallSound = Instantiate(fallFinishSound) as AudioSource;
		nextBubble.fallSound.transform.parent = nextBubble.transform;
		// soundFlag is set and indexes are -1, marking this bubble as outside the grid.
		nextBubble.soundFlag = true;
		nextBubble.indexX = -1;
		nextBubble.indexY = -1;
		SphereCollider col = nextBubble.transform.GetComponent<SphereCollider>();
		col.radius = nextBubbleRadius;

		// 次に撃つ用バブルを生成
		nextNextBubble = ((GameObject)Instantiate (bubbleBase.gameObject)).GetComponent<Bubble>();
		nextNextBubble.transform.parent = bubbleBase.transform.parent;
		nextNextBubble.name = "nextNextBubble";
		nextNextBubble.gameObject.layer = LayerMask.NameToLayer("FallBubble");
		nextNextBubble.indexX = -1;
		nextNextBubble.indexY = -1;

		// 撃てなかったときの退出位置に行く用バブルを生成
		nextBubbleBuff = ((GameObject)Instantiate (bubbleBase.gameObject)).GetComponent<Bubble>();
		nextBubbleBuff.transform.parent = bubbleBase.transform.parent;
		nextBubbleBuff.name = "nextBubbleBuff";
		nextBubbleBuff.gameObject.layer = LayerMask.NameToLayer("FallBubble");
		nextBubbleBuff.indexX = -1;
		nextBubbleBuff.indexY = -1;

		// Picks the first two shooter colors from the counts gathered above.
		initNextBubble();

		// The ray origin is refreshed from nextBubble in every updateRay.
		shootRay = new Ray (nextBubble.transform.position, Vector3.zero);

		// The tutorial listeners run last, once the board and shooter are fully set up.
		for (int i = 0; i < initTutorialCallMethodList.Count; i++) {
			initTutorialCallMethodList[i].Send ();
		}
	}

	/// <summary>
	/// 特殊ブロックの設定
	/// </summary>
	private void SetOtherBlock(char data, int x, int y){
		// The overlay scale is reset first, because the countdown codes shrink it by 0.6. A cell
		// rolled repeatedly as a random obstacle would otherwise keep shrinking.
		bubbles[y, x].diamondSprite.transform.localScale = bubbleBase.diamondSprite.transform.localScale;
		switch (data) {
		case '0':
			bubbles[y, x].ChangeBubbleColor(12);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;
		case 'z':
			bubbles[y, x].ChangeBubbleColor(13);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}

			// This code alone gets a collider radius of 15. correctBubble sets cells back to 20.
			bubbles[y, x].transform.GetComponent<SphereCollider>().radius = 15f;
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;
		case 'y':
			bubbles[y, x].ChangeBubbleColor(14);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;
		case 'w':
			bubbles[y, x].ChangeBubbleColor(15);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;
		case 'v':
			bubbles[y, x].ChangeBubbleColor(16);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;
		case '~':
			bubbles[y, x].ChangeBubbleColor(17);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;
		case '|':
			bubbles[y, x].ChangeBubbleColor(18);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;
		case '=':
			bubbles[y, x].ChangeBubbleColor(19);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;
		case '&':
			bubbles[y, x].ChangeBubbleColor(20);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;
        case '%':
            bubbles[y, x].ChangeBubbleColor(21);
            if (!bubbles[y, x].gameObject.activeSelf)
            {
                bubbles[y, x].gameObject.SetActive(true);
            }
            if (bubbles[y, x].diamondSprite.gameObject.activeSelf)
            {
                bubbles[y, x].diamondSprite.gameObject.SetActive(false);
            }
            bubbleNum[bubbles[y, x].bubbleColor] += 1;
            break;
		// '?' keeps whatever color the cell already had until SetRandomBubbles picks one from the
		// colors present.
		case '?':
			bubbles[y, x].randomBaseFlag = true;
			bubbles[y, x].diamondSprite.spriteName = "block_25_1";
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (!bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(true);
			}
			randomBubbles.Add(bubbles[y, x]);
			break;
		// 'u' is color 14 with randomFlag. When a shot lands next to it, checkBubbleColorfulState
		// recolors it to a random present color instead of the shot's color.
		case 'u':
			bubbles[y, x].ChangeBubbleColor(14);
			bubbles[y, x].randomFlag = true;
			bubbles[y, x].diamondSprite.spriteName = "block_25_1";
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (!bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(true);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;
		// '!' is rerolled into a random obstacle on every release pass while it stays on the
		// board.
		case '!':
			bubbles[y, x].randomBotherFlag = true;
			bubbles[y, x].diamondSprite.spriteName = "block_25_1";
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (!bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(true);
			}
			randomBotherBubbles.Add(bubbles[y, x]);
			break;
		case 't':
			bubbles[y, x].ChangeBubbleColor(22);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;
		// 's' is color 15 with a countdown of 5, shown on the overlay as sprite "num_5". At zero
		// it explodes like a bomb in SetTimeLimitBubbles.
		case 's':
			bubbles[y, x].ChangeBubbleColor(15);
			bubbles[y, x].timeLimit = 5;
			bubbles[y, x].diamondSprite.spriteName = "num_" + bubbles[y, x].timeLimit;
			bubbles[y, x].diamondSprite.transform.localScale *= 0.6f;
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (!bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(true);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			timeLimitBubbles.Add(bubbles[y, x]);
			break;			
		// 'r' is color 23. At zero, its countdown sets ballUnderMaxFlag and removes the block.
		case 'r':
			bubbles[y, x].ChangeBubbleColor(23);
			bubbles[y, x].timeLimit = 5;
			bubbles[y, x].diamondSprite.spriteName = "num_" + bubbles[y, x].timeLimit;
			bubbles[y, x].diamondSprite.transform.localScale *= 0.6f;
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (!bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(true);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			timeLimitBubbles.Add(bubbles[y, x]);
			break;			
		// 'q' is color 24. Each time its countdown reaches zero it spawns an obstacle next to it
		// and restarts at 5.
		case 'q':
			bubbles[y, x].ChangeBubbleColor(24);
			bubbles[y, x].timeLimit = 5;
			bubbles[y, x].diamondSprite.spriteName = "num_" + bubbles[y, x].timeLimit;
			bubbles[y, x].diamondSprite.transform.localScale *= 0.6f;
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (!bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(true);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			timeLimitBubbles.Add(bubbles[y, x]);
			break;			
		// 'p' is color 25 with a countdown of 1 and no number shown, so it tries to grow a plain
		// bubble next to it after every shot.
		case 'p':
			bubbles[y, x].ChangeBubbleColor(25);
			bubbles[y, x].timeLimit = 1;
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			timeLimitBubbles.Add(bubbles[y, x]);
			break;			
		case ';':
			bubbles[y, x].ChangeBubbleColor(26);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;		
		case '<':
			bubbles[y, x].ChangeBubbleColor(27);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;		
		case '>':
			bubbles[y, x].ChangeBubbleColor(28);
			if (!bubbles[y, x].gameObject.activeSelf) {
				bubbles[y, x].gameObject.SetActive(true);
			}
			if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(false);
			}
			bubbleNum[bubbles[y, x].bubbleColor] += 1;
			break;		
		}
		// A rerolled obstacle passes through a case that hides the overlay, so the random marker
		// is put back for any cell still flagged as random.
		if (bubbles[y, x].randomBotherFlag) {
			bubbles[y, x].diamondSprite.spriteName = "block_25_1";
			if (!bubbles[y, x].diamondSprite.gameObject.activeSelf) {
				bubbles[y, x].diamondSprite.gameObject.SetActive(true);
			}
		}
		bubbles[y,x].gameObject.layer = LayerMask.NameToLayer("Bubble");
	}

	/// <summary>
	/// Fills one cell with a random normal color still on the board. It needs at least one of
	/// colors 0 to 4 to have a nonzero count.
	/// </summary>
	private void SetBaseBubble(int x, int y){
		List<int> randColorList = new List<int>();
		for (int i = 0; i < normalBubbleNum; i++) {
			if (bubbleNum[i] > 0) {
				randColorList.Add(i);
			}
		}
		bubbles[y, x].ChangeBubbleColor(randColorList[Random.Range(0, randColorList.Count)]);
		bubbleNum[bubbles[y, x].bubbleColor] ++;
		if (!bubbles[y, x].gameObject.activeSelf) {
			bubbles[y, x].gameObject.SetActive(true);
		}
		if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
			bubbles[y, x].diamondSprite.gameObject.SetActive(false);
		}
		bubbles[y,x].gameObject.layer = LayerMask.NameToLayer("Bubble");
	}

	/// <summary>
	/// 通常用のnextBubbleの初期化
	/// </summary>
	public void initNextBubble() {

		// シューター上のネクストバブル
		pos = nextBubblePos;
		nextBubble.transform.localPosition = pos;
		nextBubble.sprite.transform.localPosition = Vector3.zero;
		nextBubble.sprite.transform.localEulerAngles = Vector3.zero;
		nextBubble.sprite.transform.localScale = bubbleBase.sprite.transform.localScale;
		nextBubble.transform.localScale = bubbleBase.transform.localScale;
		nextBubble.sprite.transform.localEulerAngles = Vector3.zero;
		nextBubble.releaseFlag = false;
		nextBubble.status = Bubble.Status.Wait;

		// 次のバブル
		pos = nextNextBubblePos;
		nextNextBubble.transform.localPosition = pos;
		nextNextBubble.sprite.transform.localPosition = Vector3.zero;
		nextNextBubble.sprite.transform.localEulerAngles = Vector3.zero;
		nextNextBubble.sprite.transform.localScale = bubbleBase.sprite.transform.localScale;
		nextNextBubble.transform.localScale = bubbleBase.transform.localScale;
		nextNextBubble.sprite.transform.localEulerAngles = Vector3.zero;
		nextNextBubble.releaseFlag = false;
		nextNextBubble.status = Bubble.Status.Wait;

		// そのステージにある色の集計
		pos = nextNextBubblePos;
		nextBubbleBuff.transform.localPosition = pos;
		nextBubbleBuff.sprite.transform.localPosition = Vector3.zero;
		nextBubbleBuff.sprite.transform.localEulerAngles = Vector3.zero;
		nextBubbleBuff.sprite.transform.localScale = bubbleBase.sprite.transform.localScale;
		nextBubbleBuff.transform.localScale = bubbleBase.transform.localScale;
		nextBubbleBuff.sprite.transform.localEulerAngles = Vector3.zero;
		nextBubbleBuff.releaseFlag = false;
		nextBubbleBuff.status = Bubble.Status.Wait;

		List<int> randColorList = new List<int>();
		for (int i = 0; i < normalBubbleNum; i++) {
			if (bubbleNum[i] > 0) {
				randColorList.Add(i);
			}
		}

		nextBubble.ChangeBubbleColor(randColorList[Random.Range(0, randColorList.Count)]);
		if (!nextBubble.gameObject.activeSelf) {
			nextBubble.gameObject.SetActive(true);
		}
		nextNextBubble.ChangeBubbleColor(randColorList[Random.Range(0, randColorList.Count)]);
		if (!nextNextBubble.gameObject.activeSelf) {
			nextNextBubble.gameObject.SetActive(true);
		}
		if (nextBubbleBuff.gameObject.activeSelf) {
			nextBubbleBuff.gameObject.SetActive(false);
		}

		randColorList.Clear();
		randColorList = null;
	}

	/// <summary>
	/// nextBubbleとnextNextBubbleの位置を入れ替える
	/// </summary>
	private void SwapNextBubble()
	{
		// Refused while a shot is in flight or a star bubble is loaded.
		if (bShoot) {
			return;
		}

		if (starBubbleFlag) {
			return;
		}

		swapFlag = true;
		
		int colorBuff = nextBubble.bubbleColor;
		nextBubble.ChangeBubbleColor(nextNextBubble.bubbleColor);
		nextNextBubble.ChangeBubbleColor(colorBuff);
		
		nextBubble.SwapTweenStop();
		nextNextBubble.SwapTweenStop();

		nextBubble.sprite.transform.localPosition = nextNextBubblePos - nextBubblePos;
		nextNextBubble.sprite.transform.localPosition = nextBubblePos - nextNextBubblePos;
		
		for (int i = 0; i < initTutorialCallMethodList.Count; i++) {
			initTutorialCallMethodList[i].Send ();
		}
		
		// 移動開始			
		nextBubble.SwapTweenStart(0f, 0f);
		nextNextBubble.SwapTweenStart(0f, 0f);

		archery.StartstockAnimation ();
	}
	/// <summary>
	/// 補充生成ボール生成
	/// </summary>
	private void SupplementNextBubble() {
		bool nextNextColorOnBoard = false;	// nextBubbleButffの色とnextNextBubbleの色が違うかどうか
		if (!nextBubbleBuff.gameObject.activeSelf) {
			nextBubbleBuff.gameObject.SetActive(true);
		}

		nextBubble.SwapTweenStop();
		nextBubbleBuff.SwapTweenStop();
		nextNextBubble.SwapTweenStop();
		
		// Only the sprite is offset, so the tween moves the visible bubble from the next-next slot
		// to the shooter slot.
		nextBubbleBuff.transform.localPosition = nextBubblePos;
		nextBubbleBuff.sprite.transform.localPosition = Vector3.zero;
		nextBubbleBuff.sprite.transform.localEulerAngles = Vector3.zero;
		nextBubbleBuff.sprite.transform.localScale = bubbleBase.sprite.transform.localScale;
		nextBubbleBuff.transform.localScale = bubbleBase.transform.localScale;
		nextBubbleBuff.sprite.transform.localEulerAngles = Vector3.zero;
		nextBubbleBuff.releaseFlag = false;
		nextBubbleBuff.status = Bubble.Status.Wait;
		nextBubbleBuff.sprite.transform.localPosition = nextNextBubblePos - nextBubblePos;


		List<int> randColorList = new List<int>();

		for (int i = 0; i < normalBubbleNum; i++) {
			if (bubbleNum[i] > 0) {
				randColorList.Add(i);
				if (nextNextBubble.bubbleColor == i) {
					nextNextColorOnBoard = true;
				}
			}
		}
		nextBubbleBuff.ChangeBubbleColor(nextNextBubble.bubbleColor);
		// Only when the list is not empty. With no normal color left, both bubbles keep their
		// colors.
		if (!nextNextColorOnBoard && randColorList.Count > 0) {
			nextBubbleBuff.ChangeBubbleColor(randColorList[Random.Range(0, randColorList.Count)]);
		}
		if (randColorList.Count > 0) {
			nextNextBubble.ChangeBubbleColor(randColorList[Random.Range(0, randColorList.Count)]);
		}

		nextBubbleBuff.SwapTweenStart(0f, 0f);
		
		randColorList.Clear();
		randColorList = null;
	}
	
	/// <summary>
	/// 線横撃ちバブル生成
	/// </summary>
	public void SetNextBubble() {

		// シューター上のネクストバブル
		bShoot = false;
		bool buffColorOnBoard = false;
		bool nextNextColorOnBoard = false;

		if (nextBubbleBuff.gameObject.activeSelf) {
			nextBubbleBuff.gameObject.SetActive(false);
		}
		nextBubble.SwapTweenStop();
		nextNextBubble.SwapTweenStop();
		nextBubble.transform.localPosition = nextBubblePos;
		nextBubble.sprite.transform.localPosition = Vector3.zero;
		nextBubble.sprite.transform.localEulerAngles = Vector3.zero;
		nextBubble.sprite.transform.localScale = bubbleBase.sprite.transform.localScale;
		nextBubble.transform.localScale = bubbleBase.transform.localScale;
		nextBubble.sprite.transform.localEulerAngles = Vector3.zero;
		nextBubble.releaseFlag = false;
		nextBubble.status = Bubble.Status.Wait;
		
		List<int> randColorList = new List<int>();
		for (int i = 0; i < normalBubbleNum; i++) {
			if (bubbleNum[i] > 0) {
				randColorList.Add(i);
				if (nextBubbleBuff.bubbleColor == i) {
					buffColorOnBoard = true;
				}
				if (nextNextBubble.bubbleColor == i) {
					nextNextColorOnBoard = true;
				}
			}
		}

		if (!buffColorOnBoard) {
			if (randColorList.Count > 0) {
				nextBubble.ChangeBubbleColor(randColorList[Random.Range(0, randColorList.Count)]);
			}
		} else {
			nextBubble.ChangeBubbleColor (nextBubbleBuff.bubbleColor);
		}
		if (!nextNextColorOnBoard && randColorList.Count > 0) {
			nextNextBubble.ChangeBubbleColor(randColorList[Random.Range(0, randColorList.Count)]);
		}

		randColorList.Clear();
		randColorList = null;
	}

	/// <summary>
	/// rondomBase、rondomOtherの生成
	/// </summary>
	private void SetRandomBubbles() {
		List<int> randColorList = new List<int>();
		for (int i = 0; i < normalBubbleNum; i++) {
			if (bubbleNum[i] > 0) {
				randColorList.Add(i);
			}
		}
		for (int i = 0; i < randomBubbles.Count; i++) {
			if (randomBubbles[i].gameObject.activeSelf) {
				randomBubbles[i].ChangeBubbleColor(randColorList[Random.Range(0, randColorList.Count)]);
			}
		}
		for (int i = 0; i < randomBotherBubbles.Count; i++) {
			if (randomBotherBubbles[i].gameObject.activeSelf) {
				SetOtherBlock(randomBotherBubblesChar[Random.Range(0, randomBotherBubblesChar.Length)], randomBotherBubbles[i].indexX, randomBotherBubbles[i].indexY);
			}
		}
	}
	
	/// <summary>
	/// timeLimitBubble
	/// </summary>
	private void SetTimeLimitBubbles() {
		for (int i = 0; i < timeLimitBubbles.Count; i++) {
			if (timeLimitBubbles[i].gameObject.activeSelf && !timeLimitBubbles[i].releaseFlag) {
				timeLimitBubbles[i].timeLimit --;
				timeLimitBubbles[i].diamondSprite.spriteName = "num_" + timeLimitBubbles[i].timeLimit;
				if (timeLimitBubbles[i].timeLimit == 0) {
					if (timeLimitBubbles[i].bubbleColor == 15) {
						timeLimitBubbles[i].releaseFlag = true;
						// The bomb marks its six neighbours for release.
						checkBomb(timeLimitBubbles[i].indexX, timeLimitBubbles[i].indexY);
						if (timeLimitBubbles[i].gameObject.activeSelf) {
							timeLimitBubbles[i].gameObject.SetActive(false);
						}
						// countColor is at least 1, so it reaches at least 7. Any
						// bubbleReleaseCount of 7 or less then makes checkBubbleStart run the
						// ceiling check.
						countColor += 6;
					} else if (timeLimitBubbles[i].bubbleColor == 23) {
						ballUnderMaxFlag = true;
						// This block is deactivated directly, without a release mark or fall
						// animation.
						if (timeLimitBubbles[i].gameObject.activeSelf) {
							timeLimitBubbles[i].gameObject.SetActive(false);
						}
						playParticle(timeLimitBubbles[i].indexX, timeLimitBubbles[i].indexY);
					} else if (timeLimitBubbles[i].bubbleColor == 24) {
						// The particle plays only if an empty neighbour was found and filled.
						if (checkRandomRotationAndCreateBother(timeLimitBubbles[i].indexX, timeLimitBubbles[i].indexY)) {
							playParticle(timeLimitBubbles[i].indexX, timeLimitBubbles[i].indexY);
						}
						timeLimitBubbles[i].timeLimit = 5;
					} else if (timeLimitBubbles[i].bubbleColor == 25) {
						if (checkRandomRotationAndCreateBase(timeLimitBubbles[i].indexX, timeLimitBubbles[i].indexY)) {
							playParticle(timeLimitBubbles[i].indexX, timeLimitBubbles[i].indexY);
						}
						timeLimitBubbles[i].timeLimit = 1;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns one random normal color whose count is still above zero.
	/// </summary>
	private int GetRandomBubbles(){
		List<int> randColorList = new List<int>();
		for (int i = 0; i < normalBubbleNum; i++) {
			if (bubbleNum[i] > 0) {
				randColorList.Add(i);
			}
		}
		return randColorList[Random.Range(0, randColorList.Count)];
	}

	// Update is called once per frame
	void Update () {
		// ストップ
		if (stopFlag) {
			return;
		}

		// continue
		if (continueFlag) {
			continueFlag = false;
			invisibleRay();
			return;
		}
		
		// グリグリ
		if (!stopGearFlag) {
			Catch();
		}

		if (!bShoot) {
			if (bTouch || bTouchUp) {
				// The last frame's target bubble is moved back to the Bubble layer before
				// recasting. Otherwise it would stay outside the cast mask and the line would pass
				// through it.
				foreach (Bubble bubble in bubbles) {
					if (bubble.gameObject.layer == LayerMask.NameToLayer("TargetBubble")) {
						bubble.gameObject.layer = LayerMask.NameToLayer("Bubble");
					}
				}
				updateRay();
			}
		}
		updateRelease();
	}

	/// <summary>
	/// Rayの発射
	/// </summary>
	private void updateRay() {
		layerMaskWall = 1 << LayerMask.NameToLayer("Wall");
		layerMaskBubble = 1 << LayerMask.NameToLayer("Bubble");
		sphereRadius = rayBubbles[0].transform.lossyScale.x * shootBubbleRadiusCollision;
		isHitWall = false;
		isHitRoof = false;
		isHitBubble = false;
		distance = 0f;
		shootRay.origin = nextBubble.transform.position;
		shootRay.direction = direction;
		// Extra space kept before a bubble hit: the dot spacing times the full pulse scale.
		rayBubbleScale = bubbleOffsetX * (rayBubbleScaleMax_Min + rayBubbleScaleMin);

		// レイの設定
		if (Physics.Raycast(shootRay, out hitRay, 1000f, layerMaskWall | layerMaskBubble)) {
			distance = Vector3.Distance(nextBubble.transform.localPosition, this.transform.InverseTransformPoint(hitRay.point));
		} else {
			distance = Vector3.Distance(nextBubble.transform.localPosition, shootRay.GetPoint(1000f));
		}
		
		// 球の設定
		if (Physics.SphereCast(shootRay, sphereRadius, out hitRaySphere, 2f, layerMaskWall | layerMaskBubble)) {
			// The roof is recognized by the object name "Roof" and walls by being BoxColliders.
			// Anything else is treated as a bubble.
			if (hitRaySphere.collider.gameObject.name.Equals("Roof")) {
				isHitRoof = true;
			} else if (hitRaySphere.collider.GetType().ToString().Equals("UnityEngine.BoxCollider")) {
				isHitWall = true;
				// On a wall hit, half a spacing is added, so the last dot can reach the wall.
				distance += rayBubbleOffset/2f;
			} else {
				checkHitBubble(ref hitRaySphere);
				isHitBubble = true;
				// On a bubble hit, the distance is re-measured from the sphere hit point projected
				// along the aim direction.
				hitPos = Vector3.Distance(nextBubble.transform.localPosition, this.transform.InverseTransformPoint(hitRaySphere.point)) * direction;
				hitPos += nextBubble.transform.localPosition;
				distance = Vector3.Distance(nextBubble.transform.localPosition, hitPos);
			}
		}

		
		cntRayBubble = 0;
		remainderDistance = 0f;
		for (cntRayBubble = 0; cntRayBubble < rayBubbleTotal; cntRayBubble++) {
			// Dot k sits at (k + 2) spacings. With spacing 20 and distance 100 and no bubble hit,
			// dots land at 40, 60 and 80. The dot at 100 stops the loop because 100 < 100 + 10,
			// leaving remainderDistance 10.
			calcDistance = rayBubbleOffset * (cntRayBubble + 2);
			if (isHitBubble) {
				if (distance < calcDistance + rayBubbleScale) {
					remainderDistance = calcDistance + rayBubbleScale - distance;
					break;
				}
			} else {
				if (distance < calcDistance + rayBubbleOffset/2f) {
					remainderDistance = calcDistance + rayBubbleOffset/2f - distance;
					break;
				}
			}
			rayBubbles [cntRayBubble].transform.localPosition = shootRay.GetPoint(calcDistance) + nextBubble.transform.localPosition;
			rayBubbles [cntRayBubble].ChangeBubbleColor (nextBubble.bubbleColor);
			// Even and odd dots use sine and cosine, so neighbouring dots pulse out of step.
			if (cntRayBubble % 2 == 0) {
				rayBubbles [cntRayBubble].sprite.transform.localScale = bubbleBase.sprite.transform.localScale * (Mathf.Abs(Mathf.Sin(Time.time)) * rayBubbleScaleMax_Min + rayBubbleScaleMin);
			} else {
				rayBubbles [cntRayBubble].sprite.transform.localScale = bubbleBase.sprite.transform.localScale * (Mathf.Abs(Mathf.Cos(Time.time)) * rayBubbleScaleMax_Min + rayBubbleScaleMin);
			}
			if (!rayBubbles [cntRayBubble].gameObject.activeSelf) {
				rayBubbles [cntRayBubble].gameObject.SetActive (true);
			}
		}

		// A bounce is drawn only after a wall hit, and only when the hit point raised by a third
		// of a row height is at or below local y 290.
		if (!isHitBubble && !isHitRoof) {
			if (isHitWall) {
				if (this.transform.InverseTransformPoint(hitRay.point).y + bubbleOffsetY/3f <= 290f) {
					directionReflect = direction;
					// Mirroring the x component reflects the aim off a vertical wall.
					directionReflect.x = -direction.x;
					shootRayReflection.origin = hitRay.point;
					shootRayReflection.direction = directionReflect;
					
					isHitWall = false;
					isHitRoof = false;
					isHitBubble = false;
					
					// レイの設定
					if (Physics.Raycast(shootRayReflection, out hitRayReflection, 1000f, layerMaskWall | layerMaskBubble)) {
						distance = Vector3.Distance(this.transform.InverseTransformPoint(hitRay.point), this.transform.InverseTransformPoint(hitRayReflection.point));
					} else {
						distance = Vector3.Distance(this.transform.InverseTransformPoint(hitRay.point), shootRayReflection.GetPoint(1000f));
					}
					
					// 球の設定
					if (Physics.SphereCast(shootRayReflection, sphereRadius, out hitRaySphereReflection, 2f, layerMaskWall | layerMaskBubble)) {
						if (hitRaySphereReflection.collider.gameObject.name.Equals("Roof")) {
							isHitRoof = true;
						} else if (hitRaySphereReflection.collider.GetType().ToString().Equals("UnityEngine.BoxCollider")) {
							isHitWall = true;
							distance += rayBubbleOffset / 2f;
						} else {
							checkHitBubble(ref hitRaySphereReflection);
							isHitBubble = true;
							hitPos = Vector3.Distance(this.transform.InverseTransformPoint(hitRaySphere.point), this.transform.InverseTransformPoint(hitRaySphereReflection.point)) * shootRayReflection.direction;
							hitPos += this.transform.InverseTransformPoint(hitRay.point);
							distance = Vector3.Distance(this.transform.InverseTransformPoint(hitRay.point), hitPos);
						}
					}
					
					// Dots resume from the current index. Distances restart at 0 from the wall
					// point, shifted by the leftover from the first segment.
					if (reflectFlag) {
						cntRayBubbleBuff = cntRayBubble;
						for (; cntRayBubble < rayBubbleTotal; cntRayBubble++) {
							calcDistance = rayBubbleOffset * (cntRayBubble - cntRayBubbleBuff);
							if (isHitBubble) {
								if (distance < calcDistance + rayBubbleScale + remainderDistance) {
									remainderDistance = calcDistance + rayBubbleScale + remainderDistance - distance;
									break;
								}
							} else {
								if (distance < calcDistance + rayBubbleOffset/2 + remainderDistance) {
									remainderDistance = calcDistance + rayBubbleOffset/2 + remainderDistance - distance;
									break;
								}
							}
							rayBubbles [cntRayBubble].transform.localPosition = shootRayReflection.GetPoint(calcDistance + remainderDistance) + this.transform.InverseTransformPoint(hitRay.point);
							rayBubbles [cntRayBubble].ChangeBubbleColor (nextBubble.bubbleColor);
							if (cntRayBubble % 2 == 0) {
								rayBubbles [cntRayBubble].sprite.transform.localScale = bubbleBase.sprite.transform.localScale * (Mathf.Abs(Mathf.Sin(Time.time)) * rayBubbleScaleMax_Min + rayBubbleScaleMin);
							} else {
								rayBubbles [cntRayBubble].sprite.transform.localScale = bubbleBase.sprite.transform.localScale * (Mathf.Abs(Mathf.Cos(Time.time)) * rayBubbleScaleMax_Min + rayBubbleScaleMin);
							}
							if (!rayBubbles [cntRayBubble].gameObject.activeSelf) {
								rayBubbles [cntRayBubble].gameObject.SetActive (true);
							}
						}
					}
					
					// When the reflected segment reaches another wall, the recursion draws the
					// next bounce.
					if (!isHitRoof && !isHitBubble && isHitWall) {
						recursionSphereRay(hitRayReflection.point, directionReflect, layerMaskBubble | layerMaskWall, hitRaySphereReflection.point);
					}

					
					for (; cntRayBubble < rayBubbleTotal; cntRayBubble++) {
						if (rayBubbles [cntRayBubble].gameObject.activeSelf) {
							rayBubbles[cntRayBubble].gameObject.SetActive(false);
						}
					}
				}	
			}
		}
		// Dots not used by any segment are hidden, so the line is never longer than this frame's
		// path.
		for (int i = cntRayBubble; i < rayBubbleTotal; i++) {
			if (rayBubbles [i].gameObject.activeSelf) {
				rayBubbles[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Draws one bounced segment: it mirrors direction.x, casts from origin, lays dots with the
	/// shared index and leftover, and recurses on the next wall hit. Recursion ends on a roof or
	/// bubble hit, when nothing solid lies ahead, or when the next wall point is above the 290
	/// limit. Each call overwrites the shared hit fields and flags.
	/// </summary>
	private void recursionSphereRay(Vector3 origin, Vector2 direction, int layerMask, Vector3 testOriginSphere) {
		directionRecursion = direction;
		directionRecursion.x = -direction.x;
		shootRayRecursion.origin = origin;
		shootRayRecursion.direction = directionRecursion;
		isHitWall = false;
		isHitRoof = false;
		isHitBubble = false;
		
		// レイの設定
		if (Physics.Raycast(shootRayRecursion, out hitRayRecursion, 1000f, layerMask)) {
			distance = Vector3.Distance(this.transform.InverseTransformPoint(origin), this.transform.InverseTransformPoint(hitRayRecursion.point));
		} else {
			distance = Vector3.Distance(this.transform.InverseTransformPoint(origin), shootRayRecursion.GetPoint(1000f));
		}
		
		// 球の設定
		if (Physics.SphereCast(shootRayRecursion, sphereRadius, out hitRaySphereRecursion, 2f, layerMask)) {
			if (hitRaySphereRecursion.collider.gameObject.name.Equals("Roof")) {
				isHitRoof = true;
			} else if (hitRaySphereRecursion.collider.GetType().ToString().Equals("UnityEngine.BoxCollider")) {
				isHitWall = true;
				distance += rayBubbleOffset / 2f;
			} else {
				checkHitBubble(ref hitRaySphereRecursion);
				isHitBubble = true;
				// testOriginSphere, the sphere hit of the previous segment, is the reference for
				// the bubble-hit distance on this segment.
				hitPos = Vector3.Distance(this.transform.InverseTransformPoint(testOriginSphere), this.transform.InverseTransformPoint(hitRaySphereRecursion.point)) * shootRayRecursion.direction;
				hitPos += this.transform.InverseTransformPoint(origin);
				distance = Vector3.Distance(this.transform.InverseTransformPoint(origin), hitPos);
			}
		}
		if (reflectFlag) {
			cntRayBubbleBuff = cntRayBubble;
			for (; cntRayBubble < rayBubbleTotal; cntRayBubble++) {
				calcDistance = rayBubbleOffset * (cntRayBubble - cntRayBubbleBuff);
				if (isHitBubble) {
					if (distance < calcDistance + rayBubbleScale + remainderDistance) {
						remainderDistance = calcDistance + rayBubbleScale + remainderDistance - distance;
						break;
					}
				} else {
					if (distance < calcDistance + rayBubbleOffset/2 + remainderDistance) {
						remainderDistance = calcDistance + rayBubbleOffset/2 + remainderDistance - distance;
						break;
					}
				}
				rayBubbles [cntRayBubble].transform.localPosition = shootRayRecursion.GetPoint(calcDistance + remainderDistance) + this.transform.InverseTransformPoint(origin);
				rayBubbles [cntRayBubble].ChangeBubbleColor (nextBubble.bubbleColor);
				if (cntRayBubble % 2 == 0) {
					rayBubbles [cntRayBubble].sprite.transform.localScale = bubbleBase.sprite.transform.localScale * (Mathf.Abs(Mathf.Sin(Time.time)) * rayBubbleScaleMax_Min + rayBubbleScaleMin);
				} else {
					rayBubbles [cntRayBubble].sprite.transform.localScale = bubbleBase.sprite.transform.localScale * (Mathf.Abs(Mathf.Cos(Time.time)) * rayBubbleScaleMax_Min + rayBubbleScaleMin);
				}
				if (!rayBubbles [cntRayBubble].gameObject.activeSelf) {
					rayBubbles [cntRayBubble].gameObject.SetActive (true);
				}
			}
		}
		
		if (!isHitRoof && !isHitBubble && isHitWall) {
			// The same height limit as in updateRay decides whether to bounce again.
			if (this.transform.InverseTransformPoint(hitRayRecursion.point).y + bubbleOffsetY/3f <= 290f) {
				recursionSphereRay(hitRayRecursion.point, directionRecursion, layerMask, hitRaySphereRecursion.point);
			}
		}
	}

	/// <summary>
	/// Hides every guide-line dot.
	/// </summary>
	private void invisibleRay() {
		for (int i = 0; i < rayBubbleTotal; i++) {
			if (rayBubbles [i].gameObject.activeSelf) {
				rayBubbles[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Moves the hit bubble to the TargetBubble layer, so further casts this frame pass it. It also
	/// stores on the bubble which side was struck (isRight: hit point right of centre) and whether
	/// the hit was high enough to count as the same row (above centre minus a quarter row height).
	/// </summary>
	private void checkHitBubble(ref RaycastHit hitRay) {
		Bubble hitBubble = hitRay.collider.gameObject.GetComponent<Bubble>();
		hitBubble.gameObject.layer = LayerMask.NameToLayer("TargetBubble");
		if (this.transform.InverseTransformPoint(hitRay.point).x > hitBubble.transform.localPosition.x) {
			hitBubble.isRight = true;
		} else {
			hitBubble.isRight = false;
		}
		// ヒットしたバブルのy軸より上ならsameLine
		if (this.transform.InverseTransformPoint(hitRay.point).y > hitBubble.transform.localPosition.y - bubbleOffsetY / 4f) {
			hitBubble.isSameLine = true;
		} else {
			hitBubble.isSameLine = false;
		}
	}

	/// <summary>
	/// 玉を打つ動作と方向を決めるのが主な処理
	/// </summary>
	private void Catch()
	{
		bTouchUp = false;
		bTouch = false;		
		touchPos = Vector3.zero;
		
		if (!bShoot) {
			// Phases other than those listed, such as Canceled, leave both flags false, so nothing
			// happens that frame.
			if (Input.touchCount > 0) {
				touch = Input.GetTouch (0);
				switch (touch.phase) {
				case TouchPhase.Began:
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					bTouch = true;
					touchPos = touch.position;// 指の座標;
					break;
				case TouchPhase.Ended:
					bTouchUp = true;
					touchPos = touch.position;// 指の座標;
					break;
				}
			}
			
			if (bTouchUp) {
				bShoot = true;
				touchWorld = Camera.main.ScreenToWorldPoint (touchPos);
				direction = new Vector2 (touchWorld.x - nextBubble.transform.position.x, touchWorld.y - nextBubble.transform.position.y).normalized;
				angle = Mathf.Atan2(direction.y, direction.x);				
				// A release is refused when the aim is too flat or points down, or when the touch
				// lies above local y 320. The shot state is rolled back and the line hidden.
				if (angle <= Mathf.PI * unforgiveAngle || angle >= Mathf.PI * (1f - unforgiveAngle) || this.transform.InverseTransformPoint(touchWorld).y > 320) {
					bTouch = false;
					bTouchUp = false;
					bShoot = false;
					invisibleRay();
				} else {
					// ショット
					nextBubble.SwapTweenStop();
					nextNextBubble.SwapTweenStop();
					angleArchery = angle;
					// Speed is split into per-axis steps from the unit direction.
					nextBubble.posMoveX = bubbleSpeed * direction.x;
					nextBubble.posMoveY = bubbleSpeed * direction.y;
					nextBubble.transform.localPosition = nextBubblePos;
					nextBubble.status = Bubble.Status.Shot;

					// Unity reports collisions only when at least one side has a Rigidbody.
					// Gravity is off, so the bubble keeps a straight path.
					nextBubble.gameObject.AddComponent<Rigidbody>();
					nextBubble.gameObject.rigidbody.useGravity = false;


					foreach (Bubble bubble in bubbles) {
						if (bubble.gameObject.layer == LayerMask.NameToLayer("TargetBubble")) {
							bubble.gameObject.layer = LayerMask.NameToLayer("Bubble");
						}
					}

					// One more ray update after the layers are reset marks the target bubble for
					// this shot. The line is then hidden.
					updateRay();
					invisibleRay();
					// The next-next bubble visibly moves up right after firing. The shooter's
					// final color is set later in SetNextBubble.
					SupplementNextBubble();
					archery.StartAnimation();
					archery.StartstockAnimation();
					for (int i = 0; i < shootSuccessCallMethodList.Count; i++) {
						shootSuccessCallMethodList[i].Send ();
					}
				}
			} else if (bTouch) {
				touchWorld = Camera.main.ScreenToWorldPoint (touchPos);
				direction = new Vector2 (touchWorld.x - nextBubble.transform.position.x, touchWorld.y - nextBubble.transform.position.y).normalized;
				angle = Mathf.Atan2(direction.y, direction.x);
				// While dragging, a flat or downward aim hides the line and points the angle
				// straight up. The bow angle is updated only for valid aims.
				if (angle <= Mathf.PI * unforgiveAngle || angle >= Mathf.PI * (1f - unforgiveAngle)) {
					bTouch = false;
					bTouchUp = false;
					angle = Mathf.PI / 2f;
					invisibleRay();
				} else {
					angleArchery = angle;
				}
			}
		}

	}

	/// <summary>
	/// バブルが打たれていた場合の判定
	/// </summary>
	private void updateRelease() {

		if (releaseCheckFlag) {
			for (int i = 0; i < spriteNames.Count; i++) {
				// Every count is zeroed and rebuilt by scanning the grid, so changes made during
				// the checks need no separate bookkeeping.
				bubbleNum[i] = 0;
			}

			diamondCheckNum = 0;

			// すべてのバブルに対してチェック
			for (int i = 0; i < bubbleTotalY; i++) {
				for (int j = 0; j < bubbleTotalX; j++) {
					if (bubbles[i, j].gameObject.activeSelf) {
						if (bubbles[i, j].releaseFlag) {
							// The flag is cleared before the release runs, so a stone that
							// survives a hit stays active and is counted below.
							bubbles[i, j].releaseFlag = false;
							if (bubbles[i, j].randomBotherFlag) {
								randomBotherBubbles.Remove(bubbles[i, j]);
								bubbles[i, j].randomBotherFlag = false;
							} else if (bubbles[i, j].randomBaseFlag) {
								randomBubbles.Remove(bubbles[i, j]);
								bubbles[i, j].randomBaseFlag = false;
							}
							// Normal pops with a particle. Fall drops the bubble. Stone takes one
							// hit. Colorful recolors in place. ColorfulFall recolors and then
							// drops.
							switch (bubbles[i, j].releaseType) {
							case Bubble.Release.Normal:
								releaseBubbleOne(j, i);
								break;
							case Bubble.Release.Fall:
								releaseBubbleCeilingOne(j, i);
								break;
							case Bubble.Release.Stone:
								stoneBreakOne(j, i);
								break;
							case Bubble.Release.Colorful:
								colofulBreakOne(j, i);
								break;
							case Bubble.Release.ColorfulFall:
								colofulBreakOne(j, i);
								releaseBubbleCeilingOne(j, i);
								break;
							}
						}

						if (bubbles[i, j].gameObject.activeSelf) {
							if (bubbles[i, j].diamondFlag) {
								diamondCheckNum++;
							}
							bubbleNum[bubbles[i, j].bubbleColor] ++;
							// Colored stones 7 to 11 also count toward their base color, so that
							// color can still be shot. The colorless stone 6 lies outside this
							// range.
							if (bubbles[i, j].bubbleColor >= colorStoneIndex && bubbles[i, j].bubbleColor < colorStoneIndex + normalBubbleNum) {
								bubbleNum[bubbles[i, j].bubbleColor - colorStoneIndex] ++;
							}
						}
					}
				}
			}

			if (diamondCheckNum < diamondNum) {
				diamondNum = diamondCheckNum;
			}

			// Recounting must happen before this, because the new shooter colors depend on it.
			SetNextBubble();
			SetRandomBubbles();
			releaseCheckFlag = false;
			for (int i = 0; i < initTutorialCallMethodList.Count; i++) {
				initTutorialCallMethodList[i].Send ();
			}
		}
		
		// フィーバータイム
		if (notExplosionTime > 0) {
			notExplosionTime--;
			if (notExplosionTime == 0) {
				for (int i = 0; i < diamondEndCallMethodList.Count; i++) {
					diamondEndCallMethodList[i].Send();
				}
			}
		}
		
	}

	/// <summary>
	/// 発射体がバブルに当たったときに、そのx軸と同じy軸おける位置を決定する処理
	/// </summary>
	public void correctBubble(int x, int y, bool bSameLine, bool bRight)
	{
		bBothSideUse = true;
		bInfection = false;
		bGrowth = false;
		// 回収した先端バブルがそのステージにあるかどうか
		if (x >= 0 && x <= bubbleTotalX-1 && y >= 0 && y <= bubbleTotalY-1) {
			if (bubbles[y, x].bubbleColor == 20) {
				bInfection = true;
			} else if (bubbles[y, x].bubbleColor == 21) {
				bGrowth = true;
				collBubbleX = x;
				collBubbleY = y;
			} else if (bubbles[y, x].bubbleColor == 26) {
				ballUnderMaxFlag = true;
				playParticle(x, y);
			} else if (bubbles[y, x].bubbleColor == 27) {		// 横生成
				checkWidthCreate(y);
			} else if (bubbles[y, x].bubbleColor == 28) {		// 縦生成
				checkHeightCreate(x, y - 1);
			}
		}

		// On a same-row hit, the shot takes the empty side cell that was struck. If that cell is
		// taken or outside the grid, it drops to the row below.
		if (bSameLine) {
			// 同じy軸上にバブルがあり、かつ生成位置にバブルがないとき		
			if (bRight) {
				if (x < bubbleTotalX-1) {
					if (!bubbles [y, x + 1].gameObject.activeSelf) {
						x++;
						bBothSideUse = false;
					}
				}
			} else {
				if (x > 0) {
					if (!bubbles [y, x - 1].gameObject.activeSelf) {
						x--;
						bBothSideUse = false;
					}
				}
			}
		}

		if (bBothSideUse) {
			if (x > bubbleTotalX-1) {
				return;
			}
			// バブルが配置されていた場合、高さを一つずらして
			y++;
			// Going past the last row places nothing. It flags the overflow and triggers a release
			// pass.
			if (y > bubbleTotalY-1) {
				ballUnderMaxFlag = true;
				releaseCheckFlag = true;
				notExplosionTime = 2;
				return;
			}
			if (y % 2 == 0) {
				// Y軸が偶数の場合で
				if (bRight) {
					// 右当たり判定の時には、もう一つ右に置きたい
					if (x < bubbleTotalX-1) {
						x++;
					}
				}
			} else {
				// Y軸が奇数の場合で
				if (!bRight) {
					// 左当たり判定のときには、もう一つ左に置きたい
					if (x > 0) {
						x--;
					}
				}
			}
			// 位置を調整し終わった後、確実に目的の位置にバブルがないことを確認する
			if (bubbles [y, x].gameObject.activeSelf) {
				if (bRight) {
					if (x > 0) {
						x--;
					}
				} else {
					if (x < bubbleTotalX-1) {
						x++;
					}
				}
			}
		}

		// 見た目上目的のバブルの近くに、バブルが置かれるように、値を調整し終わった状態のX値は調整し、バブルの状態はまだ変化させない。
		pos = Vector3.zero;
		pos.x = bubbleBase.transform.localPosition.x + bubbleOffsetX * x + bubbleOffsetX/2 * (y % 2);
		pos.y = bubbleBase.transform.localPosition.y - bubbleOffsetY * y;
		pos.z = 0;
		bubbles [y, x].transform.localPosition = pos;
		bubbles [y, x].transform.localScale = bubbleBase.transform.localScale;
		bubbles [y, x].sprite.transform.localPosition = Vector3.zero;
		bubbles [y, x].sprite.transform.localEulerAngles = Vector3.zero;
		bubbles [y, x].sprite.transform.localScale = bubbleBase.sprite.transform.localScale;
		bubbles [y, x].releaseFlag = false;
		bubbles [y, x].releaseType = Bubble.Release.Normal;
		bubbles [y, x].status = Bubble.Status.Wait;
		bubbles [y, x].indexX = x;
		bubbles [y, x].indexY = y;
		bubbles [y, x].diamondFlag = false;
		
		// The collider goes back to the standard non-trigger radius of 20, undoing the smaller
		// radius some special blocks use.
		bubbles [y, x].transform.GetComponent<SphereCollider>().isTrigger = false;
		bubbles [y, x].transform.GetComponent<SphereCollider>().radius = 20f;

		bubbles [y, x].ChangeBubbleColor(bInfection ? 20 : nextBubble.bubbleColor);
		// 落下バブルの配置もしちゃおう
		fallBubbles[y, x].soundFlag = true;
		if (!bubbles [y, x].gameObject.activeSelf) {
			bubbles [y, x].gameObject.SetActive(true);
		}
		if (bubbles [y, x].diamondSprite.gameObject.activeSelf) {
			bubbles [y, x].diamondSprite.gameObject.SetActive(false);
		}

		if (fallBubbles [y, x].gameObject.activeSelf) {
			fallBubbles [y, x].gameObject.SetActive(false);
		}

		bubbles [y, x].gameObject.layer = LayerMask.NameToLayer("Bubble");
		// Growth runs after the shot is placed, and the grown cells are flagged so the flood fill
		// below skips them.
		if (bGrowth) {
			checkGrowthBubble(bSameLine, bRight);
		}
		checkBubbleStart(x, y);
	}

	/// <summary> 
	/// バブルの繋がりチェック(上下左右をチェックし、ReleaseTypeの設定、起立確認への移行)
	/// </summary>
	public void checkBubbleStart(int x, int y) {
		countColor = 1;
		breakColor = bubbles [y, x].bubbleColor;
		// The placed bubble is marked first, so the flood fill never counts it twice.
		bubbles [y, x].checkFlag = true;
		bubbles [y, x].sameColorFlag = true;
		if (!bInfection) {
			checkBubble(x, y, bubbles [y, x].bubbleColor);
		}
		bInfection = false;
		releaseBubble();
		checkBubbleColorful (x, y);
		SetTimeLimitBubbles();
		if (countColor >= bubbleReleaseCount) {
			CheckCeilingStart();
		}
		// ballUnderMaxFlag の判定
		if (y >= bubbleTotalY-1) {
			// A bubble left in the last row without being released counts as reaching the bottom.
			if (!bubbles [y, x].releaseFlag) {
				ballUnderMaxFlag = true;
			}
		}
		releaseCheckFlag = true;
		notExplosionTime = 2;
	}
	/// <summary> 
	/// 起立確認の開始
	/// </summary>
	public void CheckCeilingStart() {
		checkCeilingAll();
		for (int i = 0; i < collectFinishCallMethodList.Count; i++) {
			collectFinishCallMethodList[i].Send ();
		}
	}

	/// <summary>
	/// Visits the six hex neighbours. Even rows use columns x-1 and x for the rows above and below,
	/// odd rows use x and x+1. For (3,2) that is (2,2), (4,2), (2,1), (3,1), (2,3), (3,3).
	/// </summary>
	private void checkBubble(int x, int y, int color) {
		checkBubbleState (x - 1, y, color);
		checkBubbleState (x + 1, y, color);
		if (y % 2 == 0) {
			checkBubbleState (x - 1, y - 1, color);
			checkBubbleState (x - 1, y + 1, color);
			checkBubbleState (x, y - 1, color);
			checkBubbleState (x, y + 1, color);
		} else {
			checkBubbleState (x, y - 1, color);
			checkBubbleState (x, y + 1, color);
			checkBubbleState (x + 1, y - 1, color);
			checkBubbleState (x + 1, y + 1, color);
		}
	}

	/// <summary>
	/// Depth-first flood fill. checkFlag marks a visit even when the color does not match, so no
	/// cell is examined twice. Color 16 matches any color and extends the group.
	/// </summary>
	public void checkBubbleState(int x, int y, int color) {
		if (x < 0 || x > bubbleTotalX-1 || y < 0 || y > bubbleTotalY-1) {
			return;
		}
		if (!bubbles [y, x].checkFlag) {
			bubbles [y, x].checkFlag = true;

			if (bubbles [y, x].bubbleColor == color || bubbles [y, x].bubbleColor == 16) {
				if (bubbles [y, x].gameObject.activeSelf && !bubbles [y, x].releaseFlag) {
					bubbles [y, x].sameColorFlag = true;
					countColor ++;
					checkBubble (x, y, color);
				}
			}
		}
	}

	/// <summary>
	/// For a big enough group, every member is marked for a Normal release, moved off the cast
	/// layer, and its neighbours are checked for stones and specials. Either way the visit flags
	/// are cleared for the next check.
	/// </summary>
	public void releaseBubble() {
		if (countColor >= bubbleReleaseCount) {
			for (int i = 0; i < bubbleTotalY; i++) {
				for (int j = 0; j < bubbleTotalX; j++) {
					if (bubbles [i, j].sameColorFlag) {
						bubbles [i, j].releaseFlag = true;
						bubbles [i, j].releaseType = Bubble.Release.Normal;
						// breakCheckFlag set here is cleared only in releaseBubbleCeiling, which
						// runs right after whenever this branch does.
						checkBreak(j, i);
						bubbles [i, j].gameObject.layer = LayerMask.NameToLayer("FallBubble");
					}
					bubbles [i, j].sameColorFlag = false;
					bubbles [i, j].checkFlag = false;
				}
			}
		} else {
			for (int i = 0; i < bubbleTotalY; i++) {
				for (int j = 0; j < bubbleTotalX; j++) {
					bubbles [i, j].sameColorFlag = false;
					bubbles [i, j].checkFlag = false;
				}
			}
		}
	}

	/// <summary>
	/// Pops one cell for 10 points. The grid bubble is hidden and its fall copy appears in the same
	/// spot with z = 1 + row, so lower rows sit further back. A diamond cell lowers diamondNum and
	/// falls. Any other cell plays the release animation.
	/// </summary>
	public void releaseBubbleOne(int x, int y) {
		addScore(10);
		pos = Vector3.zero;
		pos.x = bubbles[y, x].transform.localPosition.x;
		pos.y = bubbles[y, x].transform.localPosition.y;
		pos.z = 1 + y;
		bubbles [y, x].gameObject.layer = LayerMask.NameToLayer("FallBubble");
		if (bubbles [y, x].gameObject.activeSelf) {
			bubbles [y, x].gameObject.SetActive (false);
		}
		fallBubbles[y, x].transform.localPosition = pos;
		fallBubbles [y, x].ChangeBubbleColor (bubbles [y, x].bubbleColor);
		fallBubbles[y, x].soundFlag = true;
		playParticle(x, y);
		if (!fallBubbles [y, x].gameObject.activeSelf) {
			fallBubbles [y, x].gameObject.SetActive(true);
		}
		if (bubbles[y, x].diamondFlag) {
			if (!fallBubbles [y, x].diamondSprite.gameObject.activeSelf) {
				fallBubbles [y, x].diamondSprite.gameObject.SetActive (true);
			}
			diamondNum --;
			bubbles[y, x].diamondFlag = false;
			fallBubbles[y, x].FallTweenStart();
		} else {
			if (fallBubbles [y, x].diamondSprite.gameObject.activeSelf) {
				fallBubbles [y, x].diamondSprite.gameObject.SetActive(false);
			}
			fallBubbles[y, x].ReleaseTweenStart();
		}
		
	}

	/// <summary>
	/// Anchors are every top-row cell and every active stone. From each, checkCeiling spreads
	/// through connected bubbles that stay on the board, reusing sameColorFlag as a "connected"
	/// mark. releaseBubbleCeiling then drops everything left unmarked.
	/// </summary>
	public void checkCeilingAll() {
		for (int i = 0; i < bubbleTotalX; i++) {
			bubbles[0, i].checkFlag = true;
			bubbles[0, i].sameColorFlag = true;
			if (bubbles[0, i].gameObject.activeSelf && !bubbles[0, i].releaseFlag) {
				checkCeiling(i, 0);
			}
		}

		for (int i = 0; i < stoneBubbles.Count; i++) {
			stoneBubbles[i].checkFlag = true;
			stoneBubbles[i].sameColorFlag = true;
			if (stoneBubbles[i].gameObject.activeSelf) {
				checkCeiling(stoneBubbles[i].indexX, stoneBubbles[i].indexY);
			}
		}

		releaseBubbleCeiling();
	}
	
	/// <summary>
	/// チェック落ちがつけられたバブルを落とす
	/// </summary>
	public void releaseBubbleCeiling() {
		for (int i = 0; i < bubbleTotalY; i++) {
			for (int j = 0; j < bubbleTotalX; j++) {
				if (!bubbles [i, j].sameColorFlag) {
					if (bubbles[i, j].gameObject.activeSelf) {
						if (!bubbles[i, j].releaseFlag) {
							bubbles[i, j].releaseFlag = true;
							bubbles[i, j].releaseType = Bubble.Release.Fall;
						} else if (bubbles[i, j].releaseType == Bubble.Release.Colorful) {
							bubbles[i, j].releaseType = Bubble.Release.ColorfulFall;
						}
						bubbles[i, j].gameObject.layer = LayerMask.NameToLayer("FallBubble");
					}
				}
				bubbles [i, j].sameColorFlag = false;
				bubbles [i, j].checkFlag = false;
				bubbles [i, j].breakCheckFlag = false;
			}
		}
	}

	/// <summary>
	/// Drops one cell for 30 points. It moves the fall copy into place and always uses the fall
	/// animation, with the diamond overlay and diamondNum updated like releaseBubbleOne.
	/// </summary>
	public void releaseBubbleCeilingOne(int x, int y) {

		pos = Vector3.zero;
		pos.x = bubbles [y, x].transform.localPosition.x;
		pos.y = bubbles [y, x].transform.localPosition.y;
		pos.z = 1 + y;
		if (bubbles [y, x].gameObject.activeSelf) {
			bubbles [y, x].gameObject.SetActive (false);
		}
		fallBubbles[y, x].transform.localPosition = pos;
		if (!fallBubbles [y, x].gameObject.activeSelf) {
			fallBubbles [y, x].gameObject.SetActive(true);
		}
		fallBubbles [y, x].ChangeBubbleColor (bubbles [y, x].bubbleColor);
		fallBubbles[y, x].soundFlag = true;
		if (bubbles[y, x].diamondFlag) {
			if (!fallBubbles [y, x].diamondSprite.gameObject.activeSelf) {
				fallBubbles [y, x].diamondSprite.gameObject.SetActive (true);
			}
			diamondNum --;
			bubbles[y, x].diamondFlag = false;
		} else {
			if (fallBubbles [y, x].diamondSprite.gameObject.activeSelf) {
				fallBubbles [y, x].diamondSprite.gameObject.SetActive(false);
			}
		}
		addScore(30);
		fallBubbles[y, x].FallTweenStart();
	}

	/// <summary>
	/// エフェクト再生
	/// </summary>
	public void playParticle(int x, int y) {
		// エフェクト
		if (bubbleAttributeList[bubbles[y, x].type].particleMaterialList.Count > 0) {
			particleList[y * bubbleTotalX + x].renderer.material = bubbleAttributeList[fallBubbles[y, x].type].particleMaterialList[bubbles[y, x].bubbleColor];
			pos = fallBubbles[y, x].sprite.transform.localPosition + fallBubbles[y, x].transform.localPosition;
			pos.z = particleBase.transform.localPosition.z;
			particleList[y * bubbleTotalX + x].transform.localPosition = pos;
			particleList[y * bubbleTotalX + x].transform.localScale = particleBase.transform.localScale;
			particleList[y * bubbleTotalX + x].Play();
			if (!particleList[y * bubbleTotalX + x].gameObject.activeSelf) {
				particleList[y * bubbleTotalX + x].gameObject.SetActive(true);
			}
		}
	}
	/// <summary>
	/// エフェクト再生
	/// </summary>
	public void playParticleNextBubble() {
		// エフェクト
		nextParticle.renderer.material = starBubbleParticleMaterial;
		nextParticle.transform.localPosition = nextBubble.sprite.transform.localPosition + nextBubble.transform.localPosition;
		nextParticle.transform.localScale = particleBase.transform.localScale;
		nextParticle.Play();
		if (!nextParticle.gameObject.activeSelf) {
			nextParticle.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Plays one cell particle and one fall and one release animation at x = -2000 with sound off.
	/// It uses cell (0,0) and the last two cells of the last row, so it needs at least two columns.
	/// </summary>
	public void initPlayParticle() {
		// エフェクト
		int x, y;
		x = y = 0;
		if (bubbleAttributeList[bubbles[y, x].type].particleMaterialList.Count > 0) {
			particleList[y * bubbleTotalX + x].renderer.material = bubbleAttributeList[fallBubbles[y, x].type].particleMaterialList[fallBubbles[y, x].bubbleColor];
			particleList[y * bubbleTotalX + x].transform.localPosition = Vector3.right * -2000f;
			particleList[y * bubbleTotalX + x].transform.localScale = particleBase.transform.localScale;
			particleList[y * bubbleTotalX + x].Play();
			if (!particleList[y * bubbleTotalX + x].gameObject.activeSelf) {
				particleList[y * bubbleTotalX + x].gameObject.SetActive(true);
			}
		}
		// 消えないバブル初期化回避用
		x = bubbleTotalX - 1;
		y = bubbleTotalY - 1;

		pos = Vector3.zero;
		pos.x = bubbles[y, x].transform.localPosition.x;
		pos.y = bubbles[y, x].transform.localPosition.y;
		pos.z = 1 + y;
		fallBubbles[y, x].transform.localPosition = Vector3.right * -2000f;
		fallBubbles[y, x].soundFlag = false;
		playParticle(x, y);
		if (!fallBubbles [y, x].gameObject.activeSelf) {
			fallBubbles [y, x].gameObject.SetActive(true);
		}
		fallBubbles[y, x].FallTweenStart();
		x--;
		pos = Vector3.zero;
		pos.x = bubbles[y, x].transform.localPosition.x;
		pos.y = bubbles[y, x].transform.localPosition.y;
		pos.z = 1 + y;
		fallBubbles[y, x].transform.localPosition = Vector3.right * -2000f;
		fallBubbles[y, x].soundFlag = false;
		if (!fallBubbles [y, x].gameObject.activeSelf) {
			fallBubbles [y, x].gameObject.SetActive(true);
		}
		fallBubbles[y, x].ReleaseTweenStart();
	}

	/// <summary>
	/// 落下処理のチェック付け
	/// </summary>
	private void checkCeiling(int x, int y) {
		checkCeilingState (x - 1, y);
		checkCeilingState (x + 1, y);
		if (y % 2 == 0) {
			checkCeilingState (x - 1, y - 1);
			checkCeilingState (x - 1, y + 1);
			checkCeilingState (x, y - 1);
			checkCeilingState (x, y + 1);
		} else {
			checkCeilingState (x, y - 1);
			checkCeilingState (x, y + 1);
			checkCeilingState (x + 1, y - 1);
			checkCeilingState (x + 1, y + 1);
		}
	}

	private void checkCeilingState(int x, int y) {
		if (x < 0 || x > bubbleTotalX-1 || y < 0 || y > bubbleTotalY-1) {
			return;
		}
		if (!bubbles [y, x].checkFlag) {
			bubbles [y, x].checkFlag = true;
			if (bubbles [y, x].gameObject.activeSelf) {
				// Bubbles being recolored as Colorful stay on the board, so they still connect to
				// anchors. Other bubbles that are being released do not.
				if (!bubbles[y, x].releaseFlag || bubbles[y, x].releaseType == Bubble.Release.Colorful) {
					bubbles [y, x].sameColorFlag = true;
					checkCeiling (x, y);
				}
			}
		}
	}
	
	/// <summary>
	/// The same six-neighbour pattern, used to apply a released bubble's effect to the cells around
	/// it.
	/// </summary>
	private void checkBreak(int x, int y) {
		checkBubbleBreak (x - 1, y);
		checkBubbleBreak (x + 1, y);
		if (y % 2 == 0) {
			checkBubbleBreak (x - 1, y - 1);
			checkBubbleBreak (x - 1, y + 1);
			checkBubbleBreak (x, y - 1);
			checkBubbleBreak (x, y + 1);
		} else {
			checkBubbleBreak (x, y - 1);
			checkBubbleBreak (x, y + 1);
			checkBubbleBreak (x + 1, y - 1);
			checkBubbleBreak (x + 1, y + 1);
		}
	}
	
	/// <summary>
	/// Decides what a released bubble does to one neighbour. A stone of breakColor, or the
	/// colorless stone, takes a hit. Color 12 is recolored. Color 22 turns into a random treasure.
	/// Anything else may trigger its special effect. breakCheckFlag limits each cell to one visit
	/// per pass.
	/// </summary>
	private void checkBubbleBreak(int x, int y) {
		if (x < 0 || x > bubbleTotalX-1 || y < 0 || y > bubbleTotalY-1) {
			return;
		}
		if (!bubbles [y, x].breakCheckFlag) {
			bubbles [y, x].breakCheckFlag = true;
			if (bubbles [y, x].gameObject.activeSelf && !bubbles [y, x].releaseFlag) {
				bubbleColor = bubbles[y, x].bubbleColor - colorStoneIndex;
				// Normal colors 0 to 4 give -7 to -3 and fail this test. A stone of color 9 gives
				// 2 and breaks only if breakColor is 2.
				if (bubbleColor >= -1 && bubbleColor <= normalBubbleNum - 1) {
					if (breakColor == bubbleColor || bubbleColor == -1) {
						bubbles[y, x].releaseFlag = true;
						bubbles[y, x].releaseType = Bubble.Release.Stone;
						// A stone on its last hit leaves the anchor list now, so the ceiling check
						// about to run no longer treats it as an anchor.
						if (bubbles[y, x].stoneLife <= 1) {
							stoneBubbles.Remove(bubbles[y, x]);
						}
					}
				} else if (bubbles[y, x].bubbleColor == 12) {
					bubbles [y, x].releaseFlag = true;
					bubbles [y, x].releaseType = Bubble.Release.Colorful;
					if (bubbles[y, x].randomBotherFlag) {
						randomBotherBubbles.Remove(bubbles[y, x]);
						bubbles[y, x].randomBotherFlag = false;
						if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
							bubbles[y, x].diamondSprite.gameObject.SetActive(false);
						}
					}
				} else if (bubbles[y, x].bubbleColor == 22) {
					playParticle(x, y);
					// The particle uses the block's old color. SetOtherBlock then turns the cell
					// into one of the treasure codes.
					SetOtherBlock(treasureBubblesChar[Random.Range(0, treasureBubblesChar.Length)], x, y);
					if (bubbles[y, x].randomBotherFlag) {
						randomBotherBubbles.Remove(bubbles[y, x]);
						bubbles[y, x].randomBotherFlag = false;
						if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
							bubbles[y, x].diamondSprite.gameObject.SetActive(false);
						}
					}
				} else {
					SetSpechialBubbleFunc (x, y);
				}
			}
		}
	}
	
	/// <summary>
	///f特殊ブロック機能の設定
	/// </summary>
	private bool SetSpechialBubbleFunc(int x, int y) {
		if (bubbles[y, x].bubbleColor == 15) {// ばくだん
			bubbles[y, x].releaseFlag = true;
			checkBomb(x, y);
			return true;
		} else if (bubbles[y, x].bubbleColor == 17) {// ひとらいん
			bubbles[y, x].releaseFlag = true;
			checkWidthBreak(y);
			return true;
		} else if (bubbles[y, x].bubbleColor == 18) {// たてらいん
			bubbles[y, x].releaseFlag = true;
			checkHeightBreak(x);
			return true;
		} else if (bubbles[y, x].bubbleColor == 19) {// じゅんにじゅんに
			bubbles[y, x].releaseFlag = true;
			checkSameColorBreak(breakColor);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Applied in updateRelease. Each hit removes one life. At zero the stone pops (10 points from
	/// releaseBubbleOne plus 30). Otherwise it shows the cracked sprite and gives 10.
	/// </summary>
	private void stoneBreakOne(int x, int y) {
		bubbles[y, x].stoneLife --;
		if (bubbles[y, x].stoneLife <= 0) {
			releaseBubbleOne (x, y);
			bubbles [y, x].gameObject.layer = LayerMask.NameToLayer("FallBubble");
			addScore(30);
		} else {
			bubbles[y, x].sprite.spriteName = spriteBreakStoneNames [bubbles [y, x].bubbleColor - colorStoneIndex + 1];
			addScore(10);
		}
	}
	
	/// <summary>
	/// The color-12 bubble stays on the board and takes the color just matched. The particle uses
	/// its old color, because it plays before the recolor.
	/// </summary>
	private void colofulBreakOne(int x, int y) {
		fallBubbles[y, x].ChangeBubbleColor(bubbles[y, x].bubbleColor);
		playParticle(x, y);
		bubbles[y, x].ChangeBubbleColor(breakColor);
		addScore(10);
	}

	/// <summary>
	/// The same six-neighbour pattern, used to find color-14 cells next to the placed bubble.
	/// </summary>
	private void checkBubbleColorful(int x, int y) {
		checkBubbleColorfulState (x - 1, y);
		checkBubbleColorfulState (x + 1, y);
		if (y % 2 == 0) {
			checkBubbleColorfulState (x - 1, y - 1);
			checkBubbleColorfulState (x - 1, y + 1);
			checkBubbleColorfulState (x, y - 1);
			checkBubbleColorfulState (x, y + 1);
		} else {
			checkBubbleColorfulState (x, y - 1);
			checkBubbleColorfulState (x, y + 1);
			checkBubbleColorfulState (x + 1, y - 1);
			checkBubbleColorfulState (x + 1, y + 1);
		}
	}
	
	/// <summary>
	/// A color-14 neighbour takes breakColor, or one random present color if its randomFlag is set,
	/// which also clears the flag and overlay. The fall copy gets the same color for later
	/// animations.
	/// </summary>
	public void checkBubbleColorfulState(int x, int y) {
		if (x < 0 || x > bubbleTotalX-1 || y < 0 || y > bubbleTotalY-1) {
			return;
		}
		if(bubbles[y, x].bubbleColor == 14) {
			int color = -1;
			if (!bubbles[y, x].randomFlag) {
				color = breakColor;
			} else {
				color = GetRandomBubbles();
				bubbles[y, x].randomFlag = false;
				if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
					bubbles[y, x].diamondSprite.gameObject.SetActive(false);
				}
			}
			bubbles[y, x].ChangeBubbleColor(color);
			fallBubbles[y, x].ChangeBubbleColor(color);
			playParticle(x, y);	
			if (bubbles[y, x].randomBotherFlag) {
				randomBotherBubbles.Remove(bubbles[y, x]);
				bubbles[y, x].randomBotherFlag = false;
				if (bubbles[y, x].diamondSprite.gameObject.activeSelf) {
					bubbles[y, x].diamondSprite.gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// The same six-neighbour pattern used by bomb blasts.
	/// </summary>
	private void checkBomb(int x, int y) {
		checkBombBreak (x - 1, y);
		checkBombBreak (x + 1, y);
		if (y % 2 == 0) {
			checkBombBreak (x - 1, y - 1);
			checkBombBreak (x - 1, y + 1);
			checkBombBreak (x, y - 1);
			checkBombBreak (x, y + 1);
		} else {
			checkBombBreak (x, y - 1);
			checkBombBreak (x, y + 1);
			checkBombBreak (x + 1, y - 1);
			checkBombBreak (x + 1, y + 1);
		}
	}
	
	/// <summary>
	/// A bomb releases any active neighbour as Normal, stones included whatever their life. A
	/// neighbour with its own special effect triggers it, so blasts can chain.
	/// </summary>
	private void checkBombBreak(int x, int y) {
		if (x < 0 || x > bubbleTotalX-1 || y < 0 || y > bubbleTotalY-1) {
			return;
		}
		if (bubbles [y, x].gameObject.activeSelf && !bubbles [y, x].releaseFlag) {
			bubbles[y, x].releaseFlag = true;
			bubbles[y, x].releaseType = Bubble.Release.Normal;
			bubbles [y, x].gameObject.layer = LayerMask.NameToLayer("FallBubble");
			if (!SetSpechialBubbleFunc (x, y)) {
				bubbleColor = bubbles[y, x].bubbleColor - colorStoneIndex;
				if (bubbleColor >= -1 && bubbleColor <= normalBubbleNum - 1) {
					stoneBubbles.Remove(bubbles[y, x]);
				}
			}
		}
	}
	
	/// <summary>
	/// Releases every active cell in row y as Normal and chains specials. Stones in the row leave
	/// the anchor list.
	/// </summary>
	private void checkWidthBreak(int y) {
		for (int i = 0; i < bubbleTotalX; i++) {
			if (bubbles [y, i].gameObject.activeSelf && !bubbles [y, i].releaseFlag) {
				bubbles[y, i].releaseFlag = true;
				bubbles[y, i].releaseType = Bubble.Release.Normal;
				bubbles [y, i].gameObject.layer = LayerMask.NameToLayer("FallBubble");
				if (!SetSpechialBubbleFunc (i, y)) {
					bubbleColor = bubbles[y, i].bubbleColor - colorStoneIndex;
					if (bubbleColor >= -1 && bubbleColor <= normalBubbleNum - 1) {
						stoneBubbles.Remove(bubbles[y, i]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Releases the same column index in every row. Because odd rows are shifted, the cleared cells
	/// zigzag by half a cell.
	/// </summary>
	private void checkHeightBreak(int x) {
		for (int i = 0; i < bubbleTotalY; i++) {
			if (bubbles [i, x].gameObject.activeSelf && !bubbles [i, x].releaseFlag) {
				bubbles[i, x].releaseFlag = true;
				bubbles[i, x].releaseType = Bubble.Release.Normal;
				bubbles [i, x].gameObject.layer = LayerMask.NameToLayer("FallBubble");
				if (!SetSpechialBubbleFunc (x, i)) {
					bubbleColor = bubbles[i, x].bubbleColor - colorStoneIndex;
					if (bubbleColor >= -1 && bubbleColor <= normalBubbleNum - 1) {
						stoneBubbles.Remove(bubbles[i, x]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Releases only bubbles with exactly this color. Stones whose base is this color and special
	/// blocks are left alone.
	/// </summary>
	private void checkSameColorBreak(int color) {
		for (int i = 0; i < bubbleTotalY; i++) {
			for (int j = 0; j < bubbleTotalX; j++) {
				if (bubbles [i, j].gameObject.activeSelf && !bubbles [i, j].releaseFlag && bubbles [i, j].bubbleColor == color) {
					bubbles[i, j].releaseFlag = true;
					bubbles[i, j].releaseType = Bubble.Release.Normal;
					bubbles [i, j].gameObject.layer = LayerMask.NameToLayer("FallBubble");
				}
			}
		}
	}

	/// <summary>
	/// Adds up to two bubbles around the growth bubble at (collBubbleX, collBubbleY). Which
	/// neighbours are used depends on the row parity, the side that was struck and whether the hit
	/// counted as the same row.
	/// </summary>
	private void checkGrowthBubble(bool bSameLine, bool bRight) {
		if (collBubbleY % 2 == 0) {
			if (!bSameLine) {
				if (bRight) {
					GrowthBubble(collBubbleX+1, collBubbleY);
					GrowthBubble(collBubbleX-1, collBubbleY+1);
				} else {
					GrowthBubble(collBubbleX-1, collBubbleY);
					GrowthBubble(collBubbleX, collBubbleY+1);
				}
			} else {
				if (bRight) {
					GrowthBubble(collBubbleX, collBubbleY-1);
					GrowthBubble(collBubbleX, collBubbleY+1);
				} else {
					GrowthBubble(collBubbleX-1, collBubbleY-1);
					GrowthBubble(collBubbleX-1, collBubbleY+1);
				}
			}
		} else  {
			if (!bSameLine) {
				if (bRight) {
					GrowthBubble(collBubbleX+1, collBubbleY);
					GrowthBubble(collBubbleX, collBubbleY+1);
				} else {
					GrowthBubble(collBubbleX-1, collBubbleY);
					GrowthBubble(collBubbleX+1, collBubbleY+1);
				}
			} else {
				if (bRight) {
					GrowthBubble(collBubbleX+1, collBubbleY-1);
					GrowthBubble(collBubbleX+1, collBubbleY+1);
				} else {
					GrowthBubble(collBubbleX, collBubbleY-1);
					GrowthBubble(collBubbleX, collBubbleY+1);
				}
			}
		}
	}
	
	/// <summary>
	/// Fills an empty in-bounds cell with a random present normal color. It sets checkFlag, so the
	/// flood fill that follows in checkBubbleStart skips the new bubble this turn.
	/// </summary>
	private void GrowthBubble(int x, int y) {
		if (x < 0 || x > bubbleTotalX-1 || y < 0 || y > bubbleTotalY-1) {
			return;
		}
		if (!bubbles [y, x].gameObject.activeSelf) {
			pos = Vector3.zero;
			pos.x = bubbleBase.transform.localPosition.x + bubbleOffsetX * x + bubbleOffsetX/2 * (y % 2);
			pos.y = bubbleBase.transform.localPosition.y - bubbleOffsetY * y;
			pos.z = 0;
			bubbles [y, x].transform.localPosition = pos;
			bubbles [y, x].transform.localScale = bubbleBase.transform.localScale;
			bubbles [y, x].sprite.transform.localPosition = Vector3.zero;
			bubbles [y, x].sprite.transform.localEulerAngles = Vector3.zero;
			bubbles [y, x].sprite.transform.localScale = bubbleBase.sprite.transform.localScale;
			bubbles [y, x].releaseFlag = false;
			bubbles [y, x].releaseType = Bubble.Release.Normal;
			bubbles [y, x].status = Bubble.Status.Wait;
			bubbles [y, x].indexX = x;
			bubbles [y, x].indexY = y;
			bubbles [y, x].diamondFlag = false;
			bubbles [y, x].transform.GetComponent<SphereCollider>().isTrigger = false;
			bubbles [y, x].transform.GetComponent<SphereCollider>().radius = 20f;
			
			// 落下バブルの配置もしちゃおう
			fallBubbles [y, x].soundFlag = true;;
			
			
			List<int> randColorList = new List<int>();
			
			for (int i = 0; i < normalBubbleNum; i++) {
				if (bubbleNum[i] > 0) {
					randColorList.Add(i);
				}
			}
			
			bubbles [y, x].ChangeBubbleColor(randColorList[Random.Range(0, randColorList.Count)]);
			if (!bubbles [y, x].gameObject.activeSelf) {
				bubbles [y, x].gameObject.SetActive(true);
			}
			if (bubbles [y, x].diamondSprite.gameObject.activeSelf) {
				bubbles [y, x].diamondSprite.gameObject.SetActive(false);
			}
			if (fallBubbles [y, x].gameObject.activeSelf) {
				fallBubbles [y, x].gameObject.SetActive(false);
			}
			bubbles [y,x].gameObject.layer = LayerMask.NameToLayer("Bubble");
			bubbles [y,x].checkFlag = true;
		}
	}
	
	/// <summary>
	/// Fills every empty cell of row y with a random present normal color.
	/// </summary>
	private void checkWidthCreate(int y) {
		for (int i = 0; i < bubbleTotalX; i++) {
			if (!bubbles [y, i].gameObject.activeSelf) {
				SetBaseBubble(i, y);
				playParticle(i, y);
			}
		}
	}
	
	/// <summary>
	/// Fills every empty cell in column x from row y up to the top row. correctBubble passes the
	/// hit row minus one, so only rows above the hit are filled.
	/// </summary>
	private void checkHeightCreate(int x, int y) {
		if (y < 0) {
			return;
		}
		for (; y >= 0; y--) {
			if (!bubbles [y, x].gameObject.activeSelf) {
				SetBaseBubble(x, y);
				playParticle(x, y);
			}
		}
	}
	
	/// <summary>
	/// 回転での座標決定した奴生成して、何か作るかもしれない
	/// </summary>
	private bool checkRandomRotationAndCreateBother(int x, int y) {
		List<int> checkRotationsList = new List<int>{0, 1, 2, 3, 4, 5};
		int checkRotation = -1;
		for (int i = 6; i > 0; i--) {
			checkRotation = Random.Range(0, i);
			switch (checkRotationsList[checkRotation]) {
			case 0:
				if (CheckBubbleActiveAndCreateBother(x-1, y)) {
					return true;
				}
				break;
			case 1:
				if (CheckBubbleActiveAndCreateBother(x+1, y)) {
					return true;
				}
				break;
			case 2:
				if (y % 2 == 0) {
					if (CheckBubbleActiveAndCreateBother(x-1, y-1)) {
						return true;
					}
				} else {
					if (CheckBubbleActiveAndCreateBother(x, y-1)) {
						return true;
					}
				}
				break;
			case 3:
				if (y % 2 == 0) {
					if (CheckBubbleActiveAndCreateBother(x-1, y+1)) {
						return true;
					}
				} else {
					if (CheckBubbleActiveAndCreateBother(x, y+1)) {
						return true;
					}
				}
				break;
			case 4:
				if (y % 2 == 0) {
					if (CheckBubbleActiveAndCreateBother(x, y-1)) {
						return true;
					}
				} else {
					if (CheckBubbleActiveAndCreateBother(x+1, y-1)) {
						return true;
					}
				}
				break;
			case 5:
				if (y % 2 == 0) {
					if (CheckBubbleActiveAndCreateBother(x, y+1)) {
						return true;
					}
				} else {
					if (CheckBubbleActiveAndCreateBother(x+1, y+1)) {
						return true;
					}
				}
				break;
			}
			checkRotationsList.Remove(checkRotationsList[checkRotation]);
		}
		return false;
	}
	
	/// <summary>
	/// Succeeds only for an empty in-bounds cell.
	/// </summary>
	private bool CheckBubbleActiveAndCreateBother(int x, int y) {
		if (x < 0 || x > bubbleTotalX-1 || y < 0 || y > bubbleTotalY-1) {
			return false;
		}
		if (!bubbles [y, x].gameObject.activeSelf) {
			SetOtherBlock(randomBotherBubblesChar[Random.Range(0, randomBotherBubblesChar.Length)], x, y);
			playParticle(x, y);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The same random six-direction search, but the empty cell gets a plain bubble through
	/// SetBaseBubble.
	/// </summary>
	private bool checkRandomRotationAndCreateBase(int x, int y) {
		List<int> checkRotationsList = new List<int>{0, 1, 2, 3, 4, 5};
		int checkRotation = -1;
		for (int i = 6; i > 0; i--) {
			checkRotation = Random.Range(0, i);
			switch (checkRotationsList[checkRotation]) {
			case 0:
				if (CheckBubbleActiveAndCreateBase(x-1, y)) {
					return true;
				}
				break;
			case 1:
				if (CheckBubbleActiveAndCreateBase(x+1, y)) {
					return true;
				}
				break;
			case 2:
				if (y % 2 == 0) {
					if (CheckBubbleActiveAndCreateBase(x-1, y-1)) {
						return true;
					}
				} else {
					if (CheckBubbleActiveAndCreateBase(x, y-1)) {
						return true;
					}
				}
				break;
			case 3:
				if (y % 2 == 0) {
					if (CheckBubbleActiveAndCreateBase(x-1, y+1)) {
						return true;
					}
				} else {
					if (CheckBubbleActiveAndCreateBase(x, y+1)) {
						return true;
					}
				}
				break;
			case 4:
				if (y % 2 == 0) {
					if (CheckBubbleActiveAndCreateBase(x, y-1)) {
						return true;
					}
				} else {
					if (CheckBubbleActiveAndCreateBase(x+1, y-1)) {
						return true;
					}
				}
				break;
			case 5:
				if (y % 2 == 0) {
					if (CheckBubbleActiveAndCreateBase(x, y+1)) {
						return true;
					}
				} else {
					if (CheckBubbleActiveAndCreateBase(x+1, y+1)) {
						return true;
					}
				}
				break;
			}
			checkRotationsList.Remove(checkRotationsList[checkRotation]);
		}
		return false;
	}
	
	private bool CheckBubbleActiveAndCreateBase(int x, int y) {
		if (x < 0 || x > bubbleTotalX-1 || y < 0 || y > bubbleTotalY-1) {
			return false;
		}
		if (!bubbles [y, x].gameObject.activeSelf) {
			SetBaseBubble(x, y);
			playParticle(x, y);
			return true;

		}
		return false;
	}


	private void InitStop() {
		stopFlag = false;
		stopGearFlag = false;
	}

	/// <summary>
	/// スコア加算
	/// </summary>
	public void addScore(int addValue) {
		addScoreValue = addValue;
		for (int i = 0; i < bubbleReleaseFuncs.Count; i++) {
			bubbleReleaseFuncs[i]();
		}
	}
	
	/// <summary>
	/// Only the sprite changes, and swapping is blocked from now on.
	/// </summary>
	public void SetStarBubble() {
		starBubbleFlag = true;
		nextBubble.sprite.spriteName = "block_26_1";
	}
	
	/// <summary>
	/// Shows the object and replays its scale and alpha tweens from the start.
	/// </summary>
	public void SetBubble5Left() {
		if (!Bubble5Left.activeSelf) {
			Bubble5Left.SetActive(true);
		}
		Bubble5Left.GetComponent<TweenScale>().Reset();
		Bubble5Left.GetComponent<TweenAlpha>().Reset();
		Bubble5Left.GetComponent<TweenScale>().Play(true);
		Bubble5Left.GetComponent<TweenAlpha>().Play(true);
	}

	private void FinishBubble5Left() {
		if (Bubble5Left.activeSelf) {
			Bubble5Left.SetActive(false);
		}
	}
	
	/// <summary>
	/// Sets an item flag before the stage is built. SetItem consumes it during CreateBubbles.
	/// </summary>
	public static void SetItemUseFlag(int itemNo, bool useFlag) {
		itemUseFlag[itemNo] = useFlag;
	}

	/// <summary>
	/// Applies and then clears each pending item flag. Reflection lengthens the guide line and
	/// enables bounced dots. Every other item turns a random plain '1' to '5' bubble into its item
	/// code; that bubble leaves normalBubbles, so no cell gets two items. Then the saved stock
	/// drops by one and the use is reported with the counts before and after.
	/// </summary>
	private void SetItem() {
		for (int i = 0; i < (int)Item.Max; i++) {
			if (itemUseFlag[i]) {
				itemUseFlag[i] = false;
				
				if (i == (int)Item.Reflection) {
					rayBubbleTotal = rayBubblerayBubbleTotalReflection;
					reflectFlag = true;
				} else {
					// With no plain bubble left, the item is skipped. Its flag is already cleared,
					// but its stock is not reduced.
					if (normalBubbles.Count <= 0) {
						continue;
					}
					int randIndex = Random.Range(0, normalBubbles.Count);
					SetOtherBlock(itemBubblesChar[i], normalBubbles[randIndex].indexX, normalBubbles[randIndex].indexY);
					normalBubbles.Remove(normalBubbles[randIndex]);
				}
				switch (i) {
				case (int)Item.Bomb:
					SaveData.instance.data.bombBubblePoint --;
					BuyDiamondWindow.SendUserItemsData((int)BuyButton.Category.BombBubble, 1, WorldManager.GetStageNumberAsServer(), 
					                                   0,
					                                   SaveData.instance.data.bombBubblePoint + 1, 
					                                   SaveData.instance.data.bombBubblePoint, 
					                                   0, 
                                                		SaveData.instance.data.diamondPoint,
                                                		SaveData.instance.data.diamondPoint);
					break;
				case (int)Item.AllColor:
					SaveData.instance.data.allColorBubblePoint --;
					BuyDiamondWindow.SendUserItemsData((int)BuyButton.Category.AllColorBubble, 1, WorldManager.GetStageNumberAsServer(), 
					                                   0,
					                                   SaveData.instance.data.allColorBubblePoint + 1, 
					                                   SaveData.instance.data.allColorBubblePoint, 
					                                   0, 
                                                		SaveData.instance.data.diamondPoint,
                                                		SaveData.instance.data.diamondPoint);
					break;
				case (int)Item.SameColor:
					SaveData.instance.data.sameColorBubblePoint --;
					BuyDiamondWindow.SendUserItemsData((int)BuyButton.Category.SameColorBubble, 1, WorldManager.GetStageNumberAsServer(), 
					                                   0,
					                                   SaveData.instance.data.sameColorBubblePoint + 1, 
					                                   SaveData.instance.data.sameColorBubblePoint, 
					                                   0, 
                                                		SaveData.instance.data.diamondPoint,
                                                		SaveData.instance.data.diamondPoint);
					break;
				case (int)Item.Reflection:
					SaveData.instance.data.reflectionPoint --;
					BuyDiamondWindow.SendUserItemsData(17, 1, WorldManager.GetStageNumberAsServer(), 
					                                   0,
					                                   SaveData.instance.data.reflectionPoint + 1, 
					                                   SaveData.instance.data.reflectionPoint, 
					                                   0, 
                                                		SaveData.instance.data.diamondPoint,
                                                		SaveData.instance.data.diamondPoint);
					break;
				}
			}
		}
	}
}
