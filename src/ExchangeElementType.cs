/*
 * Explicit values NONE 0, BUY 1, SELL 2; an unset value reads NONE.
 */
using UnityEngine;

public enum ExchangeElementType
{
    NONE = 0,
    BUY = 1,
    SELL = 2,
}
