/// <summary>
/// Plain data: the strings name and icon, then eight int fields, five of which end in _p.
/// </summary>
public class config_card_pic
{
    public string name;
    public string icon;
    public int card_type;
    public int card_num;
    public int chenghao_lv;
    public int hp_p;
    public int defense_p;
    public int crit_p;
    public int ack_p;
    public int eva_p;
}
