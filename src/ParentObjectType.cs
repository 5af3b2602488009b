namespace CaoProvIBMWatsonIoTPlatform
{
    using System.Threading.Tasks;

    /// <summary>
    /// IOT通信インターフェース選択
    /// </summary>
    public enum ParentObjectType
    {
        /// <summary>
        /// The values 0 to 4 are passed as integer message types to ReceiveDeviceClient.
        /// </summary>
        Controller = 0,

        Task,

        Robot,

        Extension,

        File,
    };
}
