/*
 * Carries one diagnostic as a message plus a location string; a null location is stored as an
 * empty string, and ToString renders both as "message (location)".
 */
using System;
namespace Conversion
{
    internal struct Diagnostic
    {
        private string message;
        private string location;
        internal Diagnostic(string message, object location)
        {
            this.message = message;
            this.location = location == null ? string.Empty : location.ToString();
        }
        public string Message { get { return message; } }
        public string Location { get { return location; } }

        public override string ToString()
        {
            return String.Format("{0} ({1})", message, location);
        }
    }
}
