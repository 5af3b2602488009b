// Stand-in for the out-of-process COM server host and the utility of the ORiN2 provider SDK, which
// no registry serves. There is no COM here: the server names the class it serves and waits.
using System;
using System.Runtime.InteropServices;

namespace ORiN2.ManagedCaoProvBase
{
    /// <summary>
    /// Hosts the provider's controller class in this process.
    /// </summary>
    public class ExeCOMServer
    {
        private Type _type;

        public static ExeCOMServer Instance { get; private set; }

        public static void Initialize(Type type)
        {
            Instance = new ExeCOMServer();
            Instance._type = type;
        }

        /// <summary>
        /// Prints the ProgId and Guid of the served class, then waits until standard input closes.
        /// </summary>
        public void Run()
        {
            Console.WriteLine("Serving {0} {1}", GetProgId(this._type), this._type.GUID.ToString("B"));
            Console.In.ReadToEnd();
        }

        internal static string GetProgId(Type type)
        {
            return ((ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute))).Value;
        }
    }

    public static class ManagedCaoProvUtility
    {
        /// <summary>
        /// A decimal becomes a COM currency; any other value passes unchanged.
        /// </summary>
        public static object ConvertDecimalToCy(object value)
        {
            return (value is decimal) ? new CurrencyWrapper((decimal)value) : value;
        }
    }
}
