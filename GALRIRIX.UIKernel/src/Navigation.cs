/*
 * Shared static home node; the main window navigates here when a loaded object is missing.
 */
using GALRIRIX.UIBase;

namespace GALRIRIX.UIKernel
{
    public sealed class Navigation
    {
        public static Node Home;
    }
}
