namespace SequenceTool.Controls
{
    /// <summary>
    /// The parameter of Commands.ResizeDocument: the size step to give the active document.
    /// </summary>
    public class ResizeDocumentData
    {
        public ResizeDocumentData(int newSize)
        {
            NewSize = newSize;
        }

        public int NewSize { get; private set; }
    }
}
