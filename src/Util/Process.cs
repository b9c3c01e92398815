/*
 * Nine process kinds, numbered in order from Info 0 to Initial 8.
 */
namespace Util
{
    public enum Process
    {
        Info,
        TrashHold,
        Process,
        Load,
        Create,
        Update,
        Destroy,
        Action,
        Initial
    }
}
