using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.UIKernel
{
    /// <summary>
    /// Параметры перехода на страницу
    /// </summary>
    public class CmdGoPageContext : CommandContext
    {
        /// <summary>
        /// Target page node; Args travels with it to LoadPage and may be null.
        /// </summary>
        public Node Node { get; set; }
        public Arguments Args { get; set; }

        public CmdGoPageContext(Node node, Arguments args)
        {
            Node = node;
            Args = args;
        }
    }

    /// <summary>
    /// Параметры постановки или удаления с/из постановки по плану фин. обеспечения
    /// </summary>
    public class CmdFAContext : CommandContext
    {
        /// <summary>
        /// Untyped; each handler must cast it to the type it expects.
        /// </summary>
        public object Params { get; set; }

        public CmdFAContext(object param)
        {
            Params = param;
        }
    }
}
