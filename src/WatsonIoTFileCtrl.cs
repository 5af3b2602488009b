/*
 * An empty class with only a parameterless constructor and no state.
 */
namespace CaoProvIBMWatsonIoTPlatform
{
    public class WatsonIoTFileCtrl
    {
        public WatsonIoTFileCtrl()
        {
        }
    }
}
