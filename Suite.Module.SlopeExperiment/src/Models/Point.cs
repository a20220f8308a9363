/*
 * A plotted point with double X and Y values and two long identifiers, RowId and Id.
 */
namespace Suite.Module.SlopeExperiment.Models
{
    public class Point
    {
        public long RowId { get; set; }

        public long Id { get; set; }

        public double X { get; set; }

        public double Y { get; set; }
    }
}
