/*
 * A 3 by 3 grid numbered by rows from 1: zero-based row times 3 plus column plus 1, so CenterRight
 * is 1*3+2+1 = 6.
 */
namespace RalnoRa.Utils
{
    public enum ButtonContentAlignment
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        CenterLeft = 4,
        CenterCenter = 5,
        CenterRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9
    }
}
