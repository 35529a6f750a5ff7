/*
 * Exception carrying a plain text description as its message.
 */
namespace ClipperLib
{
    internal class ClipperException : System.Exception
    {
        public ClipperException(string description) : base(description) { }
    }
}
