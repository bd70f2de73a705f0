/*
 * Exception for an empty 0th IFD section, carrying a default or caller-supplied message.
 */
using System;

namespace Landeria.CommonLib.Exif
{
    class IFD0IsEmptyException : Exception
    {
        public IFD0IsEmptyException() : base("0th IFD section cannot be empty.") { }

        public IFD0IsEmptyException(string message) : base(message) { }
    }
}
