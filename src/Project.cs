/// <summary>
/// Root of the "script" data file.
/// </summary>
public class Project
{
    public config_script[] scripts;
}
