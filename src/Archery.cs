/*
 * Plays two frame-by-frame sprite animations on NGUI-style sprites: a bow animation and a
 * stock-indicator animation. Each Start method resets its index and timer, shows the first frame
 * and raises a flag. Update then advances both animations by elapsed time until their frame list
 * is used up. The two animations keep separate timers and flags and run independently.
 */
using UnityEngine;

public class Archery : MonoBehaviour
{
	public float animeTime = 0.035f;
	/// <summary>
	/// Frame numbers in playback order; each entry is appended to "archery" to form a sprite name.
	/// </summary>
	public int[] animeSpriteNoArray = new int[]
		{
			1,
			2,
			3,
			4,
			5,
			6,
			3,
		};

	public UISprite sprite;

	public bool animeFlag = false;
	public float animeTimer = 0;
	public int animeIndex = 0;

	public BubbleManager bubbleManager;

	public float stockAnimeTime = 0.05f;
	public int[] stockAnimeSpriteNoArray = new int[]
		{
			1,
		};
	public UISprite stockSprite;

	public bool stockAnimeFlag = false;
	public float stockAnimeTimer = 0;
	public int stockAnimeIndex = 0;

	void Start ()
	{
	}

	void Update()
	{
		UpdateSprite();
		UpdateStockSprite();
	}

	/// <summary>
	/// アニメーション管理
	/// </summary>
	public void UpdateSprite()
	{
		// Each frame lasts animeTime; any time past the threshold is dropped when the timer
		// resets. With 7 frames at 0.035s, a run takes about 0.245s.
		if (animeFlag && animeTimer < animeTime)
		{
			animeTimer += Time.deltaTime;

			if (animeTimer >= animeTime)
			{
				animeIndex++;
				animeTimer = 0.0f;

				// Running past the last frame wraps to index 0 and stops, so the sprite rests on
				// the first frame (archery1).
				if (animeIndex >= animeSpriteNoArray.Length)
				{
					animeIndex = 0;
					animeFlag = false;
				}

				sprite.spriteName = "archery" + animeSpriteNoArray[ animeIndex ];
			}
		}
	}

	/// <summary>
	/// アニメーション再生スタート
	/// </summary>
	public void StartAnimation()
	{
		// Restarting resets the index and timer, so a call during playback begins again from the
		// first frame.
		animeFlag = true;
		animeIndex = 0;
		animeTimer = 0;
		
		sprite.spriteName = "archery" + animeSpriteNoArray[ animeIndex ];
	}

	/// <summary>
	/// ストックアニメーション管理
	/// </summary>
	public void UpdateStockSprite()
	{
		if (stockAnimeFlag && stockAnimeTimer < stockAnimeTime)
		{
			stockAnimeTimer += Time.deltaTime;

			if (stockAnimeTimer >= stockAnimeTime)
			{
				stockAnimeIndex++;
				stockAnimeTimer = 0.0f;

				// With the default one-entry array, the first tick wraps straight back to index 0
				// and stops, so stock1 stays shown.
				if (stockAnimeIndex >= stockAnimeSpriteNoArray.Length)
				{
					stockAnimeIndex = 0;
					stockAnimeFlag = false;
				}

				stockSprite.spriteName = "stock" + stockAnimeSpriteNoArray[ stockAnimeIndex ];
			}
		}
	}

	/// <summary>
	/// ストックアニメーション再生スタート
	/// </summary>
	public void StartstockAnimation()
	{
		stockAnimeFlag = true;
		stockAnimeIndex = 0;
		stockAnimeTimer = 0;
		
		stockSprite.spriteName = "stock" + stockAnimeSpriteNoArray[ stockAnimeIndex ];
	}
}
