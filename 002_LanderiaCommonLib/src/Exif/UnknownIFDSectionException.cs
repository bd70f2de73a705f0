/*
 * Exception for an unknown IFD section, carrying a default or caller-supplied message.
 */
using System;


namespace Landeria.CommonLib.Exif
{
    class UnknownIFDSectionException : Exception
    {
        public UnknownIFDSectionException() : base("Unknown IFD section.") { }

        public UnknownIFDSectionException(string message) : base(message) { }
    }
}
