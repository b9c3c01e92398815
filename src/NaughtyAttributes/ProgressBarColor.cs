/*
 * Nine bar colours, numbered in order from Red 0 to White 8.
 */
namespace NaughtyAttributes
{
    public enum ProgressBarColor
    {
        Red,
        Pink,
        Orange,
        Yellow,
        Green,
        Blue,
        Indigo,
        Violet,
        White
    }
}
