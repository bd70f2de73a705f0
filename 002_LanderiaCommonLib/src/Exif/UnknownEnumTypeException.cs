/*
 * Exception for an unknown enum type, carrying a default or caller-supplied message.
 */
using System;


namespace Landeria.CommonLib.Exif
{
    class UnknownEnumTypeException : Exception
    {
        public UnknownEnumTypeException() : base("Unknown enum type.") { }

        public UnknownEnumTypeException(string message) : base(message) { }
    }
}
