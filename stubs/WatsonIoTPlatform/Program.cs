// Usage: WatsonIoTPlatform.exe PORT
using System;
using System.Threading;

namespace WatsonIoTPlatform
{
    class Program
    {
        static void Main(string[] args)
        {
            Platform platform = new Platform(int.Parse(args[0]));
            Console.WriteLine("Listening on port {0}", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
