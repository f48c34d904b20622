/*
 * Lists a marker's shapes: a circle or one of two lines.
 */
namespace GARDENOR.Framework.Calculation
{
    public enum MarkerShape
    {
        Circle,
        LineThroughMarker,
        LineToMarker
    }
}
