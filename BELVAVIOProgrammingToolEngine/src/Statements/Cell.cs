namespace SequenceTool.Statements
{
    /// <summary>
    /// A cell of the sequence grid.
    /// </summary>
    public struct Cell
    {
        public int column;
        public int row;

        public Cell(int column, int row)
        {
            this.column = column;
            this.row = row;
        }
    }
}
