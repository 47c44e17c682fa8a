// Stand-in for NGUI's UISprite (NGUI UI plug-in, not available here): an atlas sprite; only the
// inherited widget and fill state is used.
public class UISprite : UIBasicSprite
{
}
