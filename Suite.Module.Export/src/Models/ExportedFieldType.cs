/*
 * Lists the kinds of value a field can be declared as.
 */
namespace Suite.Module.Export.Models
{
    public enum ExportedFieldType
    {
        String,
        DateTime,
        Decimal,
        Integer,
        Boolean
    }
}
