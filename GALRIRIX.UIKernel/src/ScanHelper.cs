/*
 * Delegate types for node-to-text, URI-to-node and UI callbacks.
 */
using System;

using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.UIKernel
{
    public delegate String GetByNode(Node node);
    public delegate Node GetByUri(Uri uri);
    internal delegate void UIInvoker();

}
