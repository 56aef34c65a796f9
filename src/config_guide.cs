public class config_guide
{
    public string name;
    // The guide_detail ids of the guide's steps, in order.
    public int[] steps;
}
