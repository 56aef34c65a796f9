// Stand-in for NGUI's UIButton: a button marker; clicks reach UIEventListener.
public class UIButton : UIButtonColor
{
}
