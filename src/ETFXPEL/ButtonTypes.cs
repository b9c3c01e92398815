/*
 * Three button kinds take 0, 1 and 2, with NotDefined as default.
 */
using UnityEngine;
namespace ETFXPEL
{
    public enum ButtonTypes { NotDefined, Previous, Next }
}
