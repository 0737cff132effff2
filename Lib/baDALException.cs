using System;
using System.Reflection;

namespace Framework.Lib
{
    /// <summary>
    /// Error raised by the data layer: wraps the original error and names the method it came from
    /// </summary>
    public class baDALException : Exception
    {
        /// <summary>
        /// The message reads as Class.Method: original message, and the original error is kept as
        /// InnerException.
        /// </summary>
        public baDALException(Exception e, MethodBase method)
            : base(method.DeclaringType.Name + "." + method.Name + ": " + e.Message, e)
        {
        }
    }
}
