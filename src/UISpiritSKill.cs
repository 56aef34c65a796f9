/// <summary>
/// An entry of the action menu's spirit skill list; a click selects its skill on the map.
/// </summary>
public class UISpiritSKill : UISkill
{
}
