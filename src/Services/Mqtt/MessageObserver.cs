/*
 * Adapts the MQTT client's message stream to plain delegates. Stream completion, errors and each
 * received message are forwarded to handlers given in the constructor, and message payloads are
 * decoded as UTF-8 text.
 */
using System;
using System.Net.Mqtt;
using System.Text;

namespace Services.Mqtt
{
    public class MessageObserver : IObserver<MqttApplicationMessage>
    {

        private readonly Action _unsubscribe;
        private readonly Action<Exception> _error;
        private readonly EventHandler<PayloadEventArgs> _onMessageReceived;



        /// <summary>
        /// Any handler may be null; the matching notification is then dropped.
        /// </summary>
        public MessageObserver(Action unsubscribeHandler, Action<Exception> errorHandler, EventHandler<PayloadEventArgs> messageReceivedHandler)
        {
            _unsubscribe = unsubscribeHandler;

            _error = errorHandler;
            _onMessageReceived = messageReceivedHandler;
        }


        public void OnCompleted()
        {
            _unsubscribe?.Invoke();
        }


        public void OnError(Exception error)
        {
            _error?.Invoke(error);
        }


        public void OnNext(MqttApplicationMessage value)
        {
            var topic = value.Topic;
    
            // The whole payload is decoded as UTF-8 before it is handed to the handler.
            var message = Encoding.UTF8.GetString(value.Payload, 0, value.Payload.Length);

            _onMessageReceived?.Invoke(this, new PayloadEventArgs { Topic = topic, Payload = message });
        }
    }




    public class PayloadEventArgs : EventArgs
    {
        public string Topic { get; set; }
        public string Payload { get; set; }

    }


}
