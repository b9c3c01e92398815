/*
 * Three info box severities, numbered in order: Normal 0, Warning 1, Error 2.
 */
namespace NaughtyAttributes
{
    public enum InfoBoxType
    {
        Normal,
        Warning,
        Error
    }
}
