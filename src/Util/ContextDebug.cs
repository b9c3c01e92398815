/*
 * Four debug contexts, numbered in order from Application 0 to Initialization 3.
 */
namespace Util
{
    public enum ContextDebug
    {
        Application,
        Session,
        Menu,
        Initialization
    }
}
