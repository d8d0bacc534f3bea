// Stand-in for NGUI 2.x: UISlicedSprite, a nine-sliced UISprite (drawing only, so no members of its own).
public class UISlicedSprite : UISprite {
}
