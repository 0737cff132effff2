using System;
using System.Reflection;

namespace Framework.Lib
{
    /// <summary>
    /// Error raised by a UI control: wraps the original error and names the method it came from
    /// </summary>
    public class baException : Exception
    {
        /// <summary>
        /// The message starts with the class and method name, and the original error is kept as
        /// InnerException.
        /// </summary>
        public baException(Exception e, MethodBase method)
            : base(method.DeclaringType.Name + "." + method.Name + ": " + e.Message, e)
        {
        }
    }
}
