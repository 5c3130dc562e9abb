/*
 * Wraps a System.Net.Mqtt client. Subscribe creates and connects the client, subscribes to a topic
 * filter and attaches an observer to the incoming message stream; the other methods reuse that
 * connection.
 */
using System;
using System.Net.Mqtt;
using System.Text;
using System.Threading.Tasks;

namespace Services.Mqtt
{
    public class XlinkMqttClient : IXlinkMqttClient
    {
        private IMqttClient _client;



        /// <summary>
        /// Must be called before Unsubscribe or Send, which use _client without a null check; each
        /// call replaces the stored client.
        /// </summary>
        public async Task<bool> Subscribe(string ip, int port, string clientId, string userName, string password, string topicFilter, IObserver<MqttApplicationMessage> observer)
        {

            var config = new MqttConfiguration { Port = port };


            _client = await MqttClient.CreateAsync(ip, config);

            if (_client == null) return false;

            var credentials = new MqttClientCredentials(clientId, userName, password);

            var sessionState = await _client.ConnectAsync(credentials);

            // Subscribes only on a clean session, since a resumed session keeps the subscriptions
            // the broker has stored.
            if (sessionState == SessionState.CleanSession) await _client.SubscribeAsync(topicFilter, MqttQualityOfService.AtLeastOnce);

            if (!_client.IsConnected)
            {
                return false;
            }


            // add the observer to the message stream

            _client.MessageStream.Subscribe(observer);
            return true;
        }


        public async Task Unsubscribe(string[] topics)
        {
            if (_client.IsConnected) await _client.UnsubscribeAsync(topics);
        }


        public async Task Send(int id, string payload)

        {
            // When disconnected, nothing is sent and no error is raised.
            if (_client.IsConnected)
            {
                var payloadRaw = Encoding.UTF8.GetBytes(payload);

                // The topic is the id in decimal, so 42 publishes to "42". With AtLeastOnce the
                // message may be delivered more than once.
                var msg = new MqttApplicationMessage(id.ToString(), payloadRaw);

                await _client.PublishAsync(msg, MqttQualityOfService.AtLeastOnce);
            }



        }

    }
}
