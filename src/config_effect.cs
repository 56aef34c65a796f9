/// <summary>
/// Plain data of strings and floats, grouped by prefix into start, fly and hit fields, plus
/// cameraAnim and two weapon and skeleton pairs. flyTargetType is the only int, and the class holds
/// no logic.
/// </summary>
public class config_effect
{
    public string cameraAnim;
    public string weapon1;
    public string skeleton1;
    public string weapon2;
    public string skeleton2;
    public string startSelfFx;
    public string startSelfAnim;
    public string startTargetFx;
    public string startTargetAnim;
    public string startSound;
    public int flyTargetType;
    public string flyFx;
    public float flySpeed;
    public float flyTriggerTime;
    public string flyExplosionFx;
    public string hitFx;
    public string hitSound;
    public string hitAnim;
    public float hitTriggerTime;
    public float hitInterval;
    public float preSkillInterval;
    public float postSkillInterval;
}
