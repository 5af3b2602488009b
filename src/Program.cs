/*
 * Initializes the COM server host with the controller type, then runs it.
 */
using ORiN2.ManagedCaoProvBase;

namespace CaoProvIBMWatsonIoTPlatform
{
    class Program
    {
        static void Main( string[] args )
        {
            ExeCOMServer.Initialize( typeof( CaoManagedProvController ) );
            ExeCOMServer.Instance.Run();
        }
    }
}
