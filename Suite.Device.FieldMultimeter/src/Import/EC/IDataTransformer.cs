/*
 * Importer contract: ReadHeader moves ExpectsHeader to Ready, then Transform runs the import;
 * Transformer leaves Done afterwards.
 */
namespace Suite.Device.FieldMultimeter.Import.EC
{
    internal enum DataTransformerState
    {
        ExpectsHeader,
        Ready,
        Done,
    }

    internal interface IDataTransformer
    {
        bool ReadHeader();

        bool Transform();

        DataTransformerState State { get; }
    }
}
