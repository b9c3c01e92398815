/*
 * Two operators for combining conditions: And is 0, Or is 1.
 */
namespace NaughtyAttributes
{
    public enum ConditionOperator
    {
        And,
        Or
    }
}
