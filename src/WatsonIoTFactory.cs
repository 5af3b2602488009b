/*
 * Keeps at most one HTTP client and one MQTT client for the whole process in static fields. The
 * Create methods build a client only on the first call and otherwise return the existing one,
 * ignoring any later controller argument. The Get methods return null until a Create call, and the
 * Destroy methods clear a field so the next Create builds a fresh client.
 */
namespace CaoProvIBMWatsonIoTPlatform
{
    class WatsonIoTFactory
    {
        //クラインアントのノンシュラスクリス化
        private static WatsonIoTHttpClientCtrl _clsHttpClient;
        private static WatsonIoTMqttClientCtrl _clsMqttClient;

        public static WatsonIoTHttpClientCtrl CreateHttpClient(CaoManagedProvController MainThreadController) {
            if (_clsHttpClient == null) _clsHttpClient = new WatsonIoTHttpClientCtrl(MainThreadController);
            return _clsHttpClient;
        }
        public static WatsonIoTMqttClientCtrl CreateMqttClient(CaoManagedProvController MainThreadController) {
            if (_clsMqttClient == null) _clsMqttClient = new WatsonIoTMqttClientCtrl(MainThreadController);
            return _clsMqttClient;
        }
        public static WatsonIoTMqttClientCtrl GetMqttClient() {
            return _clsMqttClient;
        }
        public static WatsonIoTHttpClientCtrl GetHttpClient() {
            return _clsHttpClient;
        }
        public static void DestoryMqttClient() {
            if (_clsMqttClient != null) _clsMqttClient = null;
        }
        public static void DestoryHttpClient() {
            if (_clsHttpClient != null) _clsHttpClient = null;
        }
    }
}
