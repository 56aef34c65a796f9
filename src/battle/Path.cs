namespace battle
{
    /// <summary>
    /// Result of BattleAStar.BFS: a (2*step+1) square of nodes centred on the start cell (x, y).
    /// </summary>
    public class Path
    {
        public int x;
        public int y;
        public int step;
        public Node[,] nodes;

        /// <summary>
        /// Returns the node of map cell (x, y), or null when the cell is outside the square.
        /// </summary>
        public Node GetNode(int x, int y)
        {
            int a = x - this.x + step;
            int b = y - this.y + step;
            if (a < 0 || b < 0 || a > step * 2 || b > step * 2)
            {
                return null;
            }
            return nodes[a, b];
        }
    }
}
