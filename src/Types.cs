// config_card.classType: super, real and combined robots.
public enum Types
{
    Level0,
    Level1,
    Level2,
}
