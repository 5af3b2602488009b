/*
 * Lists five parent object kinds, numbered 0 to 4 in declaration order.
 */
namespace CaoProvIBMWatsonIoTPlatform
{
    /// <summary>
    /// IOT通信インターフェース選択
    /// </summary>
    public enum ParentObjectType
    {
        Controller = 0,

        Task,

        Robot,

        Extension,

        File,
    };
}
