namespace Algorithms
{
    /// <summary>
    /// One cell of a found path, with the cell it was reached from (PX, PY). The start cell of a
    /// search is its own parent.
    /// </summary>
    public struct PathFinderNode
    {
        public int X;
        public int Y;
        public int PX;
        public int PY;
    }
}
