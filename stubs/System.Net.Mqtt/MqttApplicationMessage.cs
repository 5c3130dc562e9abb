// Stand-in for System.Net.Mqtt's message and connection types (xamarin/mqtt): the members the Xlink MQTT client uses.
namespace System.Net.Mqtt
{
    public class MqttApplicationMessage
    {
        public MqttApplicationMessage(string topic, byte[] payload)
        {
            Topic = topic;
            Payload = payload;
        }

        public string Topic { get; }

        public byte[] Payload { get; }
    }

    public class MqttClientCredentials
    {
        public MqttClientCredentials(string clientId, string userName, string password)
        {
            ClientId = clientId;
            UserName = userName;
            Password = password;
        }

        public string ClientId { get; }

        public string UserName { get; }

        public string Password { get; }
    }

    /// <summary>
    /// Only the port exists here, while the library's configuration also sets keep-alive and
    /// timeout seconds.
    /// </summary>
    public class MqttConfiguration
    {
        public int Port { get; set; } = 1883;
    }

    public enum SessionState
    {
        CleanSession,
        SessionPresent
    }

    public enum MqttQualityOfService : byte
    {
        AtMostOnce,
        AtLeastOnce,
        ExactlyOnce
    }
}
