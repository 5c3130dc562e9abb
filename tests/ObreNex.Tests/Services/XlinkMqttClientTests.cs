/*
 * Starts an MQTTnet broker on loopback, subscribes an XlinkMqttClient to topic "42" through it,
 * then sends a payload for device 42 and expects the client's observer to receive it on that
 * topic.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MQTTnet.Server;
using Services.Mqtt;
using Xunit;

namespace ObreNex.Tests.Services
{
    public class XlinkMqttClientTests
    {
        [Fact]
        public async Task Client_ConnectsSubscribesAndReceivesWhatIsPublishedToItsTopic()
        {
            // Port 0 makes the system pick a free port; the listener is stopped so the broker can
            // bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var options = new MqttServerOptionsBuilder().WithDefaultEndpoint().WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(port).Build();
            using (var broker = new MqttServerFactory().CreateMqttServer(options))
            {
                await broker.StartAsync();
                // Runs awaiting code off the thread that completes the task, so the client's
                // receive callback is not held up by the test.
                var received = new TaskCompletionSource<PayloadEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
                // An error reported to the observer fails the wait, and the first message received
                // completes it.
                var observer = new MessageObserver(null, error => received.TrySetException(error), (sender, message) => received.TrySetResult(message));
                var client = new XlinkMqttClient();

                Assert.True(await client.Subscribe("127.0.0.1", port, "app-1", "anna", "secret", "42", observer));
                // Send ends once the broker has acknowledged the message
                await client.Send(42, "E400040000D204").WaitAsync(TimeSpan.FromSeconds(10));

                var payload = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
                // Topic and payload are compared together as one tuple.
                Assert.Equal(("42", "E400040000D204"), (payload.Topic, payload.Payload));
                await broker.StopAsync();
            }
        }
    }
}
