// Stands in for the Xlink IoT cloud: everything the cloud holds (users, tokens, devices, files, data files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using XlinkCloud.Mower;

namespace XlinkCloud
{
    public class CloudUser
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public JsonObject Profile { get; set; }
        public List<int> DeviceIds { get; } = new List<int>();
        public Dictionary<int, JsonNode> Privacy { get; } = new Dictionary<int, JsonNode>();
    }

    public class CloudToken
    {
        public int UserId { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime Expires { get; set; }
    }

    public class CloudDevice
    {
        public int Id { get; set; }
        public string ProductId { get; set; }
        public string Mac { get; set; }
        public string Sn { get; set; }
        public string Name { get; set; }
        public SimulatedMower Mower { get; set; }
        public JsonObject Properties { get; } = new JsonObject();
        public JsonObject Geography { get; set; }
        public IDictionary<string, (string Value, DateTime ReportTime)> Datapoints { get; } =
            new Dictionary<string, (string Value, DateTime ReportTime)>();

        public JsonObject Info() => new JsonObject
        {
            ["id"] = Id, ["product_id"] = ProductId, ["mac"] = Mac, ["sn"] = Sn, ["name"] = Name, ["is_active"] = true,
            ["is_online"] = Mower?.Online ?? false
        };
    }

    public class CloudState
    {
        private int _lastId;

        public CloudState(CloudOptions options, string folder)
        {
            Options = options;
            Folder = folder;
            AppVersion = new JsonObject { ["version"] = options.LatestAppVersion, ["is_compel"] = false };
            Geography = Load("geography.json").AsArray();
            Firmware = Load("firmware.json").AsArray();
            Tools = Load("tools.json").AsObject();
            foreach (var mower in SimulatedMower.Load(Path.Combine(folder, options.MowersFile)))
            {
                AddDevice(options.MowerProductId, mower.Mac, mower.SerialNumber, mower.Name).Mower = mower;
            }
            // The simulated batteries (the battery stand-in's seed): the model is the device's name, as the app reads it.
            foreach (var battery in Load(Environment.GetEnvironmentVariable("BLE_SIM_DEVICES") ?? "batteries.json").AsArray())
            {
                AddDevice(options.BleProductId, ((string)battery["address"]).Replace(":", ""), (string)battery["serial"], (string)battery["model"]);
            }
        }

        public CloudOptions Options { get; }
        public string Folder { get; }
        /// <summary>
        /// Users, tokens, devices and uploaded files are held only in these in-memory collections.
        /// Each start begins from the seed files alone, with no users, tokens or files and only the
        /// seeded devices, so nothing carries over a restart, unlike the real cloud, which keeps
        /// accounts and bindings.
        /// </summary>
        public List<CloudUser> Users { get; } = new List<CloudUser>();
        public List<CloudToken> Tokens { get; } = new List<CloudToken>();
        public List<CloudDevice> Devices { get; } = new List<CloudDevice>();
        public Dictionary<string, (string Name, byte[] Data)> Files { get; } = new Dictionary<string, (string Name, byte[] Data)>();
        public List<string> PasswordMails { get; } = new List<string>();
        public JsonObject AppVersion { get; }
        public JsonArray Geography { get; }
        public JsonArray Firmware { get; }
        public JsonObject Tools { get; }

        public static string NewKey() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        public static string Md5(byte[] data) => Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();

        public static string Md5(string text) => Md5(Encoding.UTF8.GetBytes(text));

        public CloudUser FindUser(string email) =>
            Users.Find(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        public CloudUser AddUser(string email, string password, JsonObject profile)
        {
            var user = new CloudUser { Id = ++_lastId, Email = email, Password = password, Profile = profile };
            Users.Add(user);
            return user;
        }

        public CloudToken Issue(int userId)
        {
            var token = new CloudToken
            {
                UserId = userId, AccessToken = NewKey(), RefreshToken = NewKey(),
                Expires = DateTime.UtcNow.AddSeconds(Options.TokenLifetimeSeconds)
            };
            Tokens.Add(token);
            return token;
        }

        public CloudToken Refresh(string accessToken, string refreshToken)
        {
            var old = Tokens.Find(t => t.AccessToken == accessToken && t.RefreshToken == refreshToken);
            if (old == null)
            {
                return null;
            }
            Tokens.Remove(old);
            return Issue(old.UserId);
        }

        public CloudUser UserByToken(string accessToken)
        {
            var token = Tokens.Find(t => t.AccessToken == accessToken && t.Expires > DateTime.UtcNow);
            return token == null ? null : Users.Find(u => u.Id == token.UserId);
        }

        public CloudDevice AddDevice(string productId, string mac, string sn, string name)
        {
            var device = new CloudDevice { Id = ++_lastId, ProductId = productId, Mac = mac, Sn = sn, Name = name };
            Devices.Add(device);
            return device;
        }

        public CloudDevice Device(CloudUser user, string productId, int id) =>
            user.DeviceIds.Contains(id) ? Devices.Find(d => d.Id == id && (productId == null || d.ProductId == productId)) : null;

        public CloudDevice Mower(string sn) => Devices.Find(d => d.Mower != null && d.Sn == sn);

        public string AddFile(string name, byte[] data)
        {
            var id = NewKey();
            Files[id] = (name, data);
            return id;
        }

        private JsonNode Load(string file) =>
            JsonNode.Parse(File.ReadAllText(Path.Combine(Folder, file)), null,
                new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
    }
}
