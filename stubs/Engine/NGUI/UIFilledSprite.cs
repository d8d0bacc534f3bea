// Stand-in for NGUI 2.x: UIFilledSprite, a UISprite drawn up to fillAmount (drawing only, so no members of its own).
public class UIFilledSprite : UISprite {
}
