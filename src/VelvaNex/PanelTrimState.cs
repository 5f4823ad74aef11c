/*
 * Declares enums for a panel's trim state and its corner positions.
 */
namespace JalviRex.VelvaNex
{
    public enum PanelTrimState
    {
        Unset,
        Inside,
        OnBoundary,
        Outside
    }

    public enum PnlPosition
    {
        BottomLeft,
        BottomRight,
        TopLeft,
        TopRight
    }
}
