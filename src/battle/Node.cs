namespace battle
{
    /// <summary>
    /// One grid cell of a BattleAStar search. cx, cy index it in the search grid, step is the
    /// distance walked from the start (the G of A*), H the estimate to the target.
    /// </summary>
    public class Node
    {
        public int x;
        public int y;
        public int cx;
        public int cy;
        public int step;
        public int H;
        public bool pass;
        public bool close;
        public Node parent;

        public int F
        {
            get { return step + H; }
        }
    }
}
