// The host's part: what the CAO engine and its client do with the provider, and no more.
// Usage: Example.exe CONNECT_OPTION [VARIABLE_OPTION] [SECONDS] [VALUE...]
using System;
using System.Threading;
using CaoProvIBMWatsonIoTPlatform;
using ORiN2.ManagedCaoProvBase;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            CaoManagedProvController controller = new CaoManagedProvController();
            controller.OnMessage += message => Console.WriteLine("OnMessage Number={0} Description={1} Value={2} DateTime={3}",
                message.Number, message.Description, message.Value, message.DateTime);

            // With no arguments, reading args[0] throws IndexOutOfRangeException before anything
            // connects.
            controller.Connect("WatsonIoT", args[0]);
            Console.WriteLine("Variables: {0}", string.Join(", ", (string[])controller.get_VariableNames("")));
            Console.WriteLine("@SECURITY_PROTOCOLTYPE = {0}", controller.AddVariable("@SECURITY_PROTOCOLTYPE", "").Value);
            // The second argument, when given, is the variable's option string; otherwise the
            // variable gets an empty one.
            CaoManagedProvVariableBase variable = controller.AddVariable("*", (args.Length > 1) ? args[1] : "");
            // Values start at args[3] because args[2] holds SECONDS; with three or fewer arguments
            // nothing is sent.
            for (int i = 3; i < args.Length; i++)
            {
                variable.Value = args[i];
                Console.WriteLine("Sent {0}", args[i]);
            }

            // SECONDS times 1000, so 5 sleeps 5000 ms; without it the sleep is 0 and Disconnect
            // follows at once.
            Thread.Sleep(((args.Length > 2) ? int.Parse(args[2]) : 0) * 1000);
            controller.Disconnect();
        }
    }
}
