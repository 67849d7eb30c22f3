/*
 * Internal exception type whose only constructor hands its message to Exception.
 */
using System;

namespace TORSATRA.Framework
{
    internal class TORSATRAException : Exception
    {
        public TORSATRAException( string message ) : base( message )
        {
        }
    }
}
