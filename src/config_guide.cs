public class config_guide
{
}
