// The difficulty of config_level.
public enum eFightingType
{
    Normal,
    Elite,
}
