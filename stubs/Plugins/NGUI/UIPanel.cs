// Stand-in for NGUI's UIPanel: a widget container that draws nothing.
public class UIPanel : UIRect
{
}
