// Stand-in for the COM type libraries of the CAO engine (CAOPROVLib, CAO), which no registry serves.
// The engine that loads providers over COM is not rebuilt: here its side is whoever subscribes to
// the controller's OnMessage event (the example, the tests).
using ORiN2.ManagedCaoProvBase;

namespace CAOPROVLib
{
    /// <summary>
    /// The controller's event source interface: the engine hears each provider message through it.
    /// </summary>
    public interface _ICaoProvControllerEvents
    {
        void OnMessage(CaoManagedProvMessageBase message);
    }
}

namespace CAO
{
    /// <summary>
    /// The engine's handler of a controller's OnMessage event.
    /// </summary>
    public delegate void OnMessageEventHandler(CaoManagedProvMessageBase message);
}
