/*
 * A mutable pair of int coordinates; the parameterless constructor leaves both x and y at 0.
 */
namespace battle
{
    public class Position
    {
        public int x;
        public int y;

        public Position()
        {
        }

        public Position(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
