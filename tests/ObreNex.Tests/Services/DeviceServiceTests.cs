/*
 * Tests DeviceService and other services directly, without the app, against a small HttpListener
 * that answers each request through a delegate. OneEnvironment points every environment at that
 * listener, and LoggedOutUser supplies an empty user, so the services run without a token. The
 * tests choose answers by HTTP method: command requests get a status, and reads get the datapoints
 * that the service then parses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ApplicationInterfaces.Repositories;
using ApplicationModels.DataResult;
using ApplicationModels.Models.UserAuth;
using ApplicationModels.StorageDto;
using ApplicationModels.Translation;
using Newtonsoft.Json;
using Services;
using Xunit;

namespace ObreNex.Tests.Services
{
    public class DeviceServiceTests
    {
        // the answer to a command is read from its datapoint (8 for GetSecurityLevel): a response_payload
        // FFFF04 <reason> xx <id LE> is a NAK of that command (reason 00: security lock, else invalid parameter),
        // a NAK of another command or no answer is a bad request, return code 4 means the PIN was wrong
        [Theory]
        [InlineData("{'response':{'return_code':0,'security_level':9,'response_payload':'0C0003000900'}}", ResultType.Ok, 9)]
        [InlineData("{'response':{'return_code':0,'response_payload':'FFFF0400000C00'}}", ResultType.Cmd_NAK_SecurityLock, 0)]
        [InlineData("{'response':{'return_code':0,'response_payload':'FFFF0401000C00'}}", ResultType.Cmd_NAK_InvalidParameter, 0)]
        [InlineData("{'response':{'return_code':0,'response_payload':'FFFF0400003801'}}", ResultType.BadRequest, 0)]
        [InlineData("{'response':{'return_code':4,'response_payload':'0C0001040000'}}", ResultType.Forbidden, 0)]
        [InlineData(null, ResultType.BadRequest, 0)]
        public async Task SecurityLevelAnswer_IsReadOrRecognisedAsNak(string answer, ResultType type, int securityLevel)
        {
            // The answer is keyed by its datapoint index. With a null answer the dictionary stays
            // empty, which is the no-answer case.
            var datapoints = new Dictionary<string, object>();
            if (answer != null)
            {
                // Single quotes keep the test data readable and are swapped for the double quotes
                // JSON needs. Each datapoint is an object with a value field.
                datapoints["8"] = new { value = answer.Replace('\'', '"') };
            }
            // Every POST, which sends the command, is accepted with status 200. Every other
            // request gets the datapoints, serialised by Newtonsoft.
            using (var cloud = Cloud(request => (200, JsonConvert.SerializeObject(request.HttpMethod == "POST" ? new { status = 200 } : (object)new { datapoints })), out var address))
            {
                // Device id 7 is arbitrary, because the listener answers the same way for any id.
                var result = await new DeviceService(new LoggedOutUser(), new OneEnvironment(address)).GetSecurityLevelAsync(7, 1234);

                Assert.Equal((type, securityLevel), (result.Type, result.Data));
            }
        }

        // a failed call whose body is empty or not the cloud's error JSON (e.g. a proxy's page) is an error result
        [Theory]
        [InlineData("")]
        [InlineData("<html><body>502 Bad Gateway</body></html>")]
        public async Task ErrorBodyThatIsNotTheErrorJson_IsAnErrorResult(string body)
        {
            // Every request fails with status 502 and the given body.
            using (var cloud = Cloud(request => (502, body), out var address))
            {
                // the registration asks for the language the app sets at its start
                AppLanguage.Culture ??= CultureInfo.CurrentUICulture;
                var user = new LoggedOutUser();
                var environment = new OneEnvironment(address);
                var devices = new DeviceService(user, environment);
                var batteries = new BleDeviceService(user, environment);
                var account = new AccountService(user, environment);
                // One call for each request path across the account, user, pairing, device and
                // BleDeviceService services, so each path's handling of a failed response is
                // checked.
                var results = new List<ResultType>
                {
                    (await account.RegisterUserAsync(new RegistrationDto { Email = "anna@example.com", Password = "Secret12", Name = "Anna" })).Type,
                    (await account.LoginAsync(new UserAuthRequest { email = "anna@example.com", password = "Secret12" })).Type,
                    (await new UserService(user, environment).SetUserInfoAsync(new UserDto { Name = "Anna" })).Type,
                    (await new PairDeviceService(user, devices, environment).SubscribeDeviceBySerialNumberAsync(1, "TLV2024000001")).Type,
                    (await devices.SendCommandRawAsync(7, "420100")).Type,
                    (await devices.StopMowerAsync(7)).Type,
                    (await devices.ParkMowerAsync(7, 0)).Type,
                    (await devices.UnsubscribeDeviceAsync(7, 1)).Type,
                    (await batteries.SubscribeBleDeviceAsync(1, "code", "D43B041A2C01", "battery")).Type,
                    (await batteries.UnsubscribeDeviceAsync(8, 1)).Type,
                    (await batteries.SetDeviceDatapoint("[]")).Type
                };

                // No call may come back Ok. The exact error type is left open.
                Assert.DoesNotContain(ResultType.Ok, results);
            }
        }

        // the mower answers on the status datapoints: the security level (8) and the clock's answer (-1) with a
        // non-zero return code; the commands after the first okCommands ones fail as the mower went offline
        [Theory]
        [InlineData("alarm", 1, ResultType.ServerError)]
        [InlineData("pin protection", 1, ResultType.ServerError)]
        [InlineData("pin protection", 2, ResultType.BadRequest)]
        [InlineData("geofence", 1, ResultType.ServerError)]
        [InlineData("geofence centre", 1, ResultType.BadRequest)]
        [InlineData("factory reset", 1, ResultType.BadRequest)]
        [InlineData("loop code", 1, ResultType.BadRequest)]
        [InlineData("week timers", 1, ResultType.BadRequest)]
        [InlineData("frost sensor", 1, ResultType.BadRequest)]
        [InlineData("clock", 1, ResultType.BadRequest)]
        public async Task ALaterStepThatFails_IsNotReportedAsOk(string setting, int okCommands, ResultType type)
        {
            // Counts only non-GET requests. The first okCommands of them get status 200 and later
            // ones a 400 device-offline error, while reads always succeed. For example, with pin
            // protection and okCommands 2, any command after the second is refused, and the result
            // must be BadRequest.
            var commands = 0;
            var datapoints = new Dictionary<string, object>
            {
                ["8"] = new { value = "{\"response\":{\"return_code\":0,\"security_level\":9,\"response_payload\":\"0C0003000900\"}}" },
                ["-1"] = new { value = "9C000101" }
            };
            using (var cloud = Cloud(request => request.HttpMethod == "GET" ? (200, JsonConvert.SerializeObject(new { datapoints }))
                : ++commands <= okCommands ? (200, "{\"status\":200}") : (400, "{\"error\":{\"code\":4001054,\"msg\":\"device offline\"}}"), out var address))
            {
                var service = new DeviceService(new LoggedOutUser(), new OneEnvironment(address));

                // Each setting name picks one service call, and the default arm covers clock.
                var result = setting switch
                {
                    "alarm" => (await service.SetAlarmSetting(7, true, 1234)).Type,
                    "pin protection" => (await service.SetPinProtectionSetting(7, false, 1234)).Type,
                    "geofence" => (await service.SetGeofenceUseSettingAsync(7, false, 1234)).Type,
                    "geofence centre" => (await service.SetGeofenceCenterPoint(7, 1234)).Type,
                    "factory reset" => (await service.SetFactorySettingResetAsync(7, 1234)).Type,
                    "loop code" => (await service.SetNewReadomLoopCodeAsync(7, 1234)).Type,
                    "week timers" => (await service.GetAllWeekTimersAsync(7)).Type,
                    "frost sensor" => (await service.GetFrostSensorSetting(7)).Type,
                    _ => (await service.GetClockAsync(7)).Type
                };

                Assert.Equal(type, result);
            }
        }

        /// <summary>A cloud of the test's own on a free port: answer gives each request's status code and body.</summary>
        internal static HttpListener Cloud(Func<HttpListenerRequest, (int Status, string Body)> answer, out string address)
        {
            // Port 0 makes the system pick a free port. The probe is then stopped so that
            // HttpListener can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // HttpListener prefixes must end with a slash.
            address = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            var cloud = new HttpListener();
            cloud.Prefixes.Add(address);
            cloud.Start();
            // A background loop serves requests one at a time while the listener is listening.
            // Each answer's body is written as UTF-8 with a JSON content type, and then the
            // response is closed.
            _ = Task.Run(async () =>
            {
                while (cloud.IsListening)
                {
                    var context = await cloud.GetContextAsync();
                    var (status, body) = answer(context.Request);
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            // The caller owns the listener, and disposing it stops the serving.
            return cloud;
        }

        /// <summary>
        /// Every environment index resolves to the listener's address, with fixed product ids for
        /// the mower and the Bluetooth device. The list names only the main environment.
        /// </summary>
        internal class OneEnvironment : IEnvironmentStorage
        {
            private readonly string _address;

            public OneEnvironment(string address) => _address = address;

            public EnvironmentDto Get(string index) => new EnvironmentDto { BaseAddressApiServer = _address, ProductIdRoboticLawnMower1 = "mower", ProductIdBluetooth = "battery" };

            public List<string> EnvironmentList() => new List<string> { EnvironmentDto.Main };
        }

        /// <summary>
        /// A user that is never logged in. Its properties keep their defaults unless a test sets
        /// them, and Logout does nothing.
        /// </summary>
        internal class LoggedOutUser : IUserRepository
        {
            public string Name { get; set; }
            public string AccessToken { get; set; }
            public string Account { get; set; }
            public string Password { get; set; }
            public string AuthString { get; set; }
            public string CorpId { get; set; }
            public int TokenTime { get; set; }
            public DateTime LastLogin { get; set; }
            public int Uid { get; set; }
            public string RefreshToken { get; set; }
            public string CurrentEnvironment { get; set; }
            public void Logout() { }
            public bool IsLoggedIn() => false;
        }
    }
}
