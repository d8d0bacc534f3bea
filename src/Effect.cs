/*
 * Shows a combo effect: TweenEffect picks the sprite for the combo's bracket, sizes it to its
 * atlas pixels, and grows the object from near-zero to full scale with iTween; the FinishScale
 * completion callback then enables the color tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Effect : MonoBehaviour 
{
    [System.Serializable]
    public class EffectLevel
    {
        public int combo;
        public string spriteName;
    }


    public const float TIME = 0.5f;
    public const float DELAY = 1.0f;

    /// <summary>
    /// Bracket thresholds, read in ascending combo order; a combo below the first entry shows
    /// nothing.
    /// </summary>
    public List<EffectLevel> effectLevel;

    public UISprite sprite;
    public TweenColor color;

    public void TweenEffect(int combo)
    {
        if (this.effectLevel == null)
        {
            return;
        }
        if (this.effectLevel[0].combo > combo)
        {
            return;
        }

        if (this.sprite == null)
        {
            return;
        }

        for (int i = 0;i < this.effectLevel.Count - 1;i++)
        {
            if(this.effectLevel[i] != null && this.effectLevel[i + 1] != null)
            {
                // Example with combos 5, 10, 20: combo 7 matches at i = 0 and uses entry 0, combo
                // 12 uses entry 1, and combo 25 matches the last-pair clause and uses entry 2.
                if (this.effectLevel[i].combo <= combo && combo < this.effectLevel[i + 1].combo || i == this.effectLevel.Count - 2 && this.effectLevel[i + 1].combo <= combo)
                {
                    if (this.sprite != null)
                    {
                        this.color.Reset();
                        this.color.enabled = false;
                        this.sprite.spriteName = this.effectLevel[combo < this.effectLevel[i + 1].combo ? i : i + 1].spriteName;
                        // Matches the sprite's local scale to the pixel size of its atlas region.
                        this.sprite.gameObject.transform.localScale = new Vector3(this.sprite.outerUV.width * this.sprite.mainTexture.width, this.sprite.outerUV.height * this.sprite.mainTexture.height, this.sprite.gameObject.transform.localScale.z);
                        this.sprite.alpha = 1.0f;

                        // Shrinks the object so the ScaleTo below grows it back to 1 over TIME
                        // seconds.
                        this.gameObject.transform.localScale = Vector3.one * 0.0001f;

                        Hashtable param = new Hashtable();
                        param.Add("x", 1);
                        param.Add("y", 1);
                        param.Add("z", 1);
                        param.Add("time", Effect.TIME);
                        param.Add("islocal", true);
                        param.Add("oncomplete", "FinishScale");
                        
                        iTween.ScaleTo(this.gameObject, param);
                    }


                    return;
                }
            }
        }

    }

    void FinishScale()
    {
        if(this.color == null)
        {
            return;
        }

        this.color.enabled = true;
    }
}
