// Stand-in for System.Net.Mqtt's MqttClient and IMqttClient (xamarin/mqtt): a client over TCP that connects with
// credentials, subscribes, unsubscribes, publishes and streams the messages it receives, handing on to MQTTnet.
using System;
using System.Buffers;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Protocol;

namespace System.Net.Mqtt
{
    public interface IMqttClient
    {
        bool IsConnected { get; }

        IObservable<MqttApplicationMessage> MessageStream { get; }

        Task<SessionState> ConnectAsync(MqttClientCredentials credentials);

        Task SubscribeAsync(string topicFilter, MqttQualityOfService qos);

        Task UnsubscribeAsync(params string[] topics);

        Task PublishAsync(MqttApplicationMessage message, MqttQualityOfService qos);
    }

    public static class MqttClient
    {
        public static Task<IMqttClient> CreateAsync(string hostAddress, MqttConfiguration configuration)
        {
            // The library opens the TCP connection while creating the client. Here creation only
            // stores the host and port, so an unreachable broker fails in ConnectAsync instead.
            return Task.FromResult<IMqttClient>(new NetMqttClient(hostAddress, configuration.Port));
        }

        private class NetMqttClient : IMqttClient
        {
            private readonly MQTTnet.IMqttClient _client = new MqttClientFactory().CreateMqttClient();
            private readonly Subject<MqttApplicationMessage> _messages = new Subject<MqttApplicationMessage>();
            private readonly string _hostAddress;
            private readonly int _port;

            public NetMqttClient(string hostAddress, int port)
            {
                _hostAddress = hostAddress;
                _port = port;
                _client.ApplicationMessageReceivedAsync += e =>
                {
                    _messages.OnNext(new MqttApplicationMessage(e.ApplicationMessage.Topic, e.ApplicationMessage.Payload.ToArray()));
                    return Task.CompletedTask;
                };
            }

            public bool IsConnected => _client.IsConnected;

            public IObservable<MqttApplicationMessage> MessageStream => _messages;

            public async Task<SessionState> ConnectAsync(MqttClientCredentials credentials)
            {
                var options = new MqttClientOptionsBuilder()
                    .WithTcpServer(_hostAddress, _port)
                    .WithClientId(credentials.ClientId)
                    .WithCredentials(credentials.UserName, credentials.Password)
                    .WithCleanSession(false)
                    .Build();
                var result = await _client.ConnectAsync(options);
                return result.IsSessionPresent ? SessionState.SessionPresent : SessionState.CleanSession;
            }

            public Task SubscribeAsync(string topicFilter, MqttQualityOfService qos)
            {
                return _client.SubscribeAsync(topicFilter, (MqttQualityOfServiceLevel)qos);
            }

            public async Task UnsubscribeAsync(params string[] topics)
            {
                // The library sends all topics in one unsubscribe packet. Here each topic is a
                // separate request, awaited in turn.
                foreach (var topic in topics)
                {
                    await _client.UnsubscribeAsync(topic);
                }
            }

            public Task PublishAsync(MqttApplicationMessage message, MqttQualityOfService qos)
            {
                return _client.PublishBinaryAsync(message.Topic, message.Payload, (MqttQualityOfServiceLevel)qos);
            }
        }
    }
}
