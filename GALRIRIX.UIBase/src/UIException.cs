/*
 * Exception type for UI errors, carrying a message and optionally an inner exception.
 */
using System;

namespace GALRIRIX.UIBase
{
    public class UIException : Exception
    {
        public UIException(string error) : base(error)
        {
        }

        public UIException(string error, Exception inner) : base(error, inner)
        {
        }
    }
}
