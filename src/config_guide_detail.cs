public class config_guide_detail
{
}
