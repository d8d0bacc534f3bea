/*
 * Drives a gear menu that fans out three option buttons: Open toggles openFlag, and each frame the
 * buttons' alpha moves toward 1 or 0 by alphaSpeed while their parents' positions and the gear's
 * rotation are scaled by that alpha, so the buttons slide out from the origin as they fade in. The
 * layout captured at start is the fully open state; closing fades to zero and then deactivates the
 * buttons. It also keeps the sound and notification sprites in step with the saved flags and
 * language, and starts or stops the background music with the mute flag.
 */
using UnityEngine;

public class GearSetting : MonoBehaviour
{
    public UISprite GearSprite;
    public UISprite SoundSprite;
    public UISprite NotificationSprite;
    public UISprite ShopSprite;

    public float alphaSpeed;
    public GameObject filter;

    /// <summary>
    /// Fully open local positions and gear rotation, captured from the scene layout before anything
    /// is hidden.
    /// </summary>
    Vector3 SoundSpritePos;
    Vector3 NotificationSpritePos;
    Vector3 ShopSpritePos;
    Vector3 GearSpriteRot;

    Vector3 pos;

    public bool openFlag;

    // Use this for initialization
    void Awake()
    {
        
    }

    // Use this for initialization
    void Start()
    {
        this.InitSetting();
        this.InitMute();
        this.InitNotification();
    }

    void InitSetting()
    {
        openFlag = false;

        // These must be read before SetInitSprite, which moves the parents to the origin.
        SoundSpritePos = this.SoundSprite.transform.parent.transform.localPosition;
        NotificationSpritePos = this.NotificationSprite.transform.parent.transform.localPosition;
        ShopSpritePos = this.ShopSprite.transform.parent.transform.localPosition;
        GearSpriteRot = this.GearSprite.transform.localEulerAngles;

        SetInitSprite();
    }

    void Update()
    {
        if (openFlag)
        {
            UpdateSpriteOpen();
        }
        else
        {
            UpdateSpriteClose();
        }
    }

    void UpdateSpriteOpen()
    {
        if (this.SoundSprite.alpha < 1.0f)
        {
            // The sound sprite's alpha drives all three; example: with alphaSpeed 0.1 the menu
            // opens fully in ten frames, with positions at half their saved values after five.
            this.SoundSprite.alpha += this.alphaSpeed;
            this.ShopSprite.alpha += this.alphaSpeed;
            this.NotificationSprite.alpha += this.alphaSpeed;

            if (this.SoundSprite.alpha >= 1.0f)
            {
                this.SoundSprite.alpha = 1.0f;
                this.ShopSprite.alpha = 1.0f;
                this.NotificationSprite.alpha = 1.0f;
            }

            this.SoundSprite.transform.parent.transform.localPosition = this.SoundSprite.alpha * SoundSpritePos;
            this.ShopSprite.transform.parent.transform.localPosition = this.ShopSprite.alpha * ShopSpritePos;
            this.NotificationSprite.transform.parent.transform.localPosition = this.NotificationSprite.alpha * NotificationSpritePos;

            // The gear turns in proportion to the same alpha, reaching its saved rotation when
            // fully open.
            this.GearSprite.transform.localEulerAngles = this.SoundSprite.alpha * GearSpriteRot;
        }
    }


    void UpdateSpriteClose()
    {
        if (this.SoundSprite.alpha > 0.0f)
        {
            this.SoundSprite.alpha -= this.alphaSpeed;
            this.ShopSprite.alpha -= this.alphaSpeed;
            this.NotificationSprite.alpha -= this.alphaSpeed;

            // On reaching zero everything is reset to hidden; the lines below then place the
            // parents at zero times the saved positions, which is the origin.
            if (this.SoundSprite.alpha <= 0.0f)
            {
                this.SetInitSprite();
            }

            this.SoundSprite.transform.parent.transform.localPosition = this.SoundSprite.alpha * SoundSpritePos;
            this.ShopSprite.transform.parent.transform.localPosition = this.ShopSprite.alpha * ShopSpritePos;
            this.NotificationSprite.transform.parent.transform.localPosition = this.NotificationSprite.alpha * NotificationSpritePos;

            this.GearSprite.transform.localEulerAngles = this.SoundSprite.alpha * GearSpriteRot;
        }
    }



    //-------------------------------------------
    public bool Open()
    {
        // A second call closes instead, hiding the filter at once while the buttons fade out in
        // Update; the new open state is returned.
        if (!openFlag)
        {
            openFlag = true;

            if (!this.SoundSprite.gameObject.activeSelf)
            {
                this.SoundSprite.gameObject.SetActive(true);
            }

            if (!this.NotificationSprite.gameObject.activeSelf)
            {
                this.NotificationSprite.gameObject.SetActive(true);
            }

            if (!this.ShopSprite.gameObject.activeSelf)
            {
                this.ShopSprite.gameObject.SetActive(true);
            }

            if(!this.filter.activeSelf)
            {
                this.filter.SetActive(true);
            }

        }
        else
        {
            openFlag = false;
            if (this.filter.activeSelf)
            {
                this.filter.SetActive(false);
            }   
        }
        return openFlag;
    }

    private void Close()
    {
        openFlag = false;
    }

    void SetInitSprite()
    {
        this.SoundSprite.transform.parent.transform.localPosition = Vector3.zero;
        // Alpha zero is also what UpdateSpriteClose tests, so closing stops once the buttons are
        // reset, and opening starts from here.
        this.SoundSprite.alpha = 0.0f;
        if (this.SoundSprite.gameObject.activeSelf)
        {
            this.SoundSprite.gameObject.SetActive(false);
        }

        this.NotificationSprite.transform.parent.transform.localPosition = Vector3.zero;
        this.NotificationSprite.alpha = 0.0f;
        if (this.NotificationSprite.gameObject.activeSelf)
        {
            this.NotificationSprite.gameObject.SetActive(false);
        }

        this.ShopSprite.transform.parent.transform.localPosition = Vector3.zero;
        this.ShopSprite.alpha = 0.0f;
        if (this.ShopSprite.gameObject.activeSelf)
        {
            this.ShopSprite.gameObject.SetActive(false);
        }
    }

    void InitMute()
    {
        MuteButtonSpriteUpdate();
    }

    void ToggleMute()
    {
        // The saved flag is toggled first so the sprite update and the music change both read the
        // new value.
        SaveData.instance.data.muteFlag = !SaveData.instance.data.muteFlag;

        MuteButtonSpriteUpdate();

        if (!SaveData.instance.data.muteFlag)
        {
            MainManager.bgm.Play();
        }
        else
        {
            MainManager.bgm.Stop();
        }
    }
    
    void MuteButtonSpriteUpdate()
    {
        // Japanese and other sprite variants exist for both the on and off states.
        if (!SaveData.instance.data.muteFlag)
        {
            if (MainManager.instance.GetLanguageIsJapanese(true))
            {
                this.SoundSprite.spriteName = "menu_sound_on_jp";
            }
            else
            {
                this.SoundSprite.spriteName = "menu_sound_on";
            }
        }
        else
        {
            if (MainManager.instance.GetLanguageIsJapanese(true))
            {
                this.SoundSprite.spriteName = "menu_sound_off_jp";
            }
            else
            {
                this.SoundSprite.spriteName = "menu_sound_off";
            }
        }
    }



    //-----------------------------------------------
    void InitNotification()
    {
        NotificationSpriteUpdate();
    }

    void ToggleNotification()
    {
        SaveData.instance.data.notificationFlag = !SaveData.instance.data.notificationFlag;

        NotificationSpriteUpdate();
    }

    void NotificationSpriteUpdate()
    {
        // A false notificationFlag shows the on sprite and a true one shows the off sprite.
        if (!SaveData.instance.data.notificationFlag)
        {
            if (MainManager.instance.GetLanguageIsJapanese(true))
            {
                this.NotificationSprite.spriteName = "menu_life_on_jp";
            }
            else
            {
                this.NotificationSprite.spriteName = "menu_life_on";
            }
        }
        else
        {
            if (MainManager.instance.GetLanguageIsJapanese(true))
            {
                this.NotificationSprite.spriteName = "menu_life_off_jp";
            }
            else
            {
                this.NotificationSprite.spriteName = "menu_life_off";
            }
        }
    }

}
