/*
 * Declares UIInvoker, a delegate type taking no arguments and returning nothing.
 */
namespace GALRIRIX.ZALTARIX.UI
{
  internal delegate void UIInvoker();
}
