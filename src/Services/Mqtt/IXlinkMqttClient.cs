/*
 * Describes an MQTT client that connects and subscribes in one call, then unsubscribes or
 * publishes to a topic named by an integer id.
 */
using System;
using System.Net.Mqtt;
using System.Threading.Tasks;

namespace Services.Mqtt
{
    public interface IXlinkMqttClient
    {
        Task<bool> Subscribe(string ip, int port, string clientId, string userName, string password, string topicFilter, IObserver<MqttApplicationMessage> observer);
        Task Unsubscribe(string[] topics);
        Task Send(int id, string payload);
    }
}
