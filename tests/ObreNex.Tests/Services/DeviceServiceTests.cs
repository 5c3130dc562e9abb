using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ApplicationInterfaces.Repositories;
using ApplicationModels.DataResult;
using ApplicationModels.StorageDto;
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
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var address = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            using (var cloud = new HttpListener())
            {
                cloud.Prefixes.Add(address);
                cloud.Start();
                var datapoints = new Dictionary<string, object>();
                if (answer != null)
                {
                    datapoints["8"] = new { value = answer.Replace('\'', '"') };
                }
                _ = Task.Run(async () =>
                {
                    while (cloud.IsListening)
                    {
                        var context = await cloud.GetContextAsync();
                        var body = context.Request.HttpMethod == "POST" ? new { status = 200 } : (object)new { datapoints };
                        var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                        context.Response.ContentType = "application/json";
                        await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });

                var result = await new DeviceService(new LoggedOutUser(), new OneEnvironment(address)).GetSecurityLevelAsync(7, 1234);

                Assert.Equal((type, securityLevel), (result.Type, result.Data));
            }
        }

        private class OneEnvironment : IEnvironmentStorage
        {
            private readonly string _address;

            public OneEnvironment(string address) => _address = address;

            public EnvironmentDto Get(string index) => new EnvironmentDto { BaseAddressApiServer = _address, ProductIdRoboticLawnMower1 = "mower" };

            public List<string> EnvironmentList() => new List<string> { EnvironmentDto.Main };
        }

        private class LoggedOutUser : IUserRepository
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
