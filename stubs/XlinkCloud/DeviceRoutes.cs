// Stands in for the Xlink IoT cloud: devices, subscriptions, mower pairing and commands, files, firmware and the
// battery tools server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.StaticFiles;
using static XlinkCloud.CloudServer;

namespace XlinkCloud
{
    public static class DeviceRoutes
    {
        private const string DeviceRoute = "/v2/product/{pid}/device/{did:int}";
        private static readonly string[] GeographyKeys = { "lon", "lat", "country", "province", "city", "district" };

        public static void Map(WebApplication app, RouteGroupBuilder api, CloudState s)
        {
            var o = s.Options;

            api.MapGet("/v2/user/{id:int}/subscribe/devices", (HttpContext c, int id) =>
            {
                var user = User(c);
                return user.Id != id
                    ? Error(4031006, "no permission")
                    : Results.Json(new JsonObject
                    {
                        ["version"] = 0,
                        ["list"] = new JsonArray(user.DeviceIds.Select(d => (JsonNode)s.Devices.Find(x => x.Id == d).Info()).ToArray())
                    });
            });

            api.MapPost("/v2/user/{id:int}/unsubscribe", async (HttpContext c, int id) =>
            {
                var user = User(c);
                if (user.Id != id)
                {
                    return Error(4031006, "no permission");
                }
                return int.TryParse(Str(await Body(c.Request), "device_id"), out var did) && user.DeviceIds.Remove(did)
                    ? Results.Ok()
                    : NoDevice();
            });

            api.MapPost("/v2/user/{id:int}/subscribe_bluetooth", async (HttpContext c, int id) =>
            {
                var user = User(c);
                var b = await Body(c.Request);
                var mac = Str(b, "mac");
                if (user.Id != id)
                {
                    return Error(4031006, "no permission");
                }
                if (Str(b, "product_id") != o.BleProductId)
                {
                    return Error(4041005, "product not exists");
                }
                if (string.IsNullOrEmpty(mac) || Str(b, "active_code") != CloudState.Md5(o.ProductSecretKey + mac.ToUpper().Replace(":", "")))
                {
                    return Error(4001038, "device active code error");
                }
                var device = s.Devices.Find(d => d.ProductId == o.BleProductId && d.Mac == mac) ?? s.AddDevice(o.BleProductId, mac, null, null);
                if (!user.DeviceIds.Contains(device.Id))
                {
                    user.DeviceIds.Add(device.Id);
                }
                return Results.Json(device.Info());
            });

            api.MapGet(DeviceRoute, (HttpContext c, string pid, int did) => Reply(s.Device(User(c), pid, did), d => d.Info()));

            api.MapPut(DeviceRoute, async (HttpContext c, string pid, int did) =>
            {
                var name = Str(await Body(c.Request), "name");
                return Reply(s.Device(User(c), pid, did), d =>
                {
                    d.Name = name ?? d.Name;
                    return d.Info();
                });
            });

            api.MapGet(DeviceRoute + "/property", (HttpContext c, string pid, int did) =>
                Reply(s.Device(User(c), pid, did), d => d.Properties));

            api.MapGet(DeviceRoute + "/property/{key}", (HttpContext c, string pid, int did, string key) =>
                Reply(s.Device(User(c), pid, did), d =>
                    d.Properties[key] == null ? new JsonObject() : new JsonObject { [key] = d.Properties[key].DeepClone() }));

            api.MapPost(DeviceRoute + "/property", async (HttpContext c, string pid, int did) =>
            {
                var b = (await Body(c.Request)).AsObject();
                return Reply(s.Device(User(c), pid, did), d =>
                {
                    foreach (var pair in b)
                    {
                        d.Properties[pair.Key] = pair.Value?.DeepClone();
                    }
                    return d.Properties;
                });
            });

            api.MapDelete(DeviceRoute + "/property/{key}", (HttpContext c, string pid, int did, string key) =>
            {
                var device = s.Device(User(c), pid, did);
                return device == null ? NoDevice() : device.Properties.Remove(key) ? Results.Ok() : Error(4041009, "property not exists");
            });

            api.MapGet(DeviceRoute + "/geography", (HttpContext c, string pid, int did) =>
            {
                var device = s.Device(User(c), pid, did);
                return device == null ? NoDevice() : device.Geography == null ? Error(4041017, "no geography") : Results.Json(device.Geography);
            });

            api.MapPut(DeviceRoute + "/geography", async (HttpContext c, string pid, int did) =>
            {
                var b = await Body(c.Request);
                if (b["lon"] == null || b["lat"] == null)
                {
                    return Error(4001002, "lon and lat required");
                }
                return Reply(s.Device(User(c), pid, did), d =>
                {
                    d.Geography = new JsonObject { ["device_id"] = d.Id.ToString(), ["update_time"] = ChinaTime(DateTime.UtcNow) };
                    foreach (var key in GeographyKeys)
                    {
                        d.Geography[key] = b[key]?.DeepClone();
                    }
                    return null;
                });
            });

            api.MapPost("/v2/product/{pid}/datapoints/set", async (HttpContext c, string pid) =>
            {
                foreach (var item in (await Body(c.Request)).AsArray())
                {
                    var device = s.Devices.Find(d => d.ProductId == pid && d.Mac == Str(item, "mac"));
                    if (device == null)
                    {
                        return NoDevice();
                    }
                    foreach (var point in item["datapoints"].AsArray())
                    {
                        device.Datapoints[Str(point, "index")] = (Str(point, "value"), DateTime.UtcNow);
                    }
                }
                return Results.Ok();
            });

            api.MapGet(DeviceRoute + "/status", (HttpContext c, string pid, int did) => Reply(s.Device(User(c), pid, did), d =>
            {
                var points = new JsonObject();
                foreach (var p in d.Mower?.Datapoints() ?? d.Datapoints)
                {
                    points[p.Key] = new JsonObject { ["report_time"] = Iso(p.Value.ReportTime), ["value"] = p.Value.Value };
                }
                return new JsonObject { ["device_id"] = d.Id, ["online"] = d.Mower?.Online ?? false, ["datapoints"] = points };
            }));

            api.MapPost("/v2/device/{did:int}/command", async (HttpContext c, int did) =>
            {
                var b = await Body(c.Request);
                var device = s.Device(User(c), null, did);
                if (device == null)
                {
                    return NoDevice();
                }
                if (device.Mower?.Online != true)
                {
                    return Error(4001054, "device offline");
                }
                foreach (var point in b["datapoint"].AsArray())
                {
                    device.Mower.Execute((int)point["index"], Str(point, "value"));
                }
                return Results.Json(new { status = 200 });
            });

            api.MapGet("/v2/device/sn/{sn}", (string sn) =>
            {
                var d = s.Mower(sn);
                return d == null
                    ? NoDevice()
                    : Results.Json(new { result = "1", is_active = "1", device_id = d.Id, product_id = d.ProductId, mac = d.Mac });
            });

            api.MapPost("/v2/device/pairing", async (HttpContext c) =>
            {
                var b = await Body(c.Request);
                var type = Str(b, "type");
                var code = Str(b, "code");
                var device = s.Mower(Str(b, "sn"));
                if (type != "1" && type != "2")
                {
                    return Error(4001004, "pairing type not exists");
                }
                if (device == null || !device.Mower.Online)
                {
                    return Results.Json(new { return_code = device == null ? 3 : 0, auth_result = 3 });
                }
                if (type == "1" ? code != device.Mower.PairingCode : !device.Mower.PinMatches(code))
                {
                    return Results.Json(new { return_code = 0, auth_result = 2 });
                }
                var user = User(c);
                if (!user.DeviceIds.Contains(device.Id))
                {
                    user.DeviceIds.Add(device.Id);
                }
                return Results.Json(new { return_code = 0, auth_result = 1, pin_code_status = device.Mower.HasPin ? 1 : 0 });
            });

            api.MapPost("/v2/xfile/upload", async (HttpContext c, string content) =>
            {
                var meta = JsonNode.Parse(Convert.FromBase64String(content.Replace('-', '+').Replace('_', '/')
                    + new string('=', (4 - content.Length % 4) % 4)));
                var data = new MemoryStream();
                await c.Request.Body.CopyToAsync(data);
                var name = Path.GetFileName(Str(meta, "file_name") ?? "file");
                var id = s.AddFile(name, data.ToArray());
                return Results.Json(new { id, file_name = name, download_url = $"{Base(c.Request)}/v2/xfile/{id}/{Uri.EscapeDataString(name)}" });
            });

            app.MapGet("/v2/xfile/{id}/{name}", (string id) => FileReply(s, id));
            app.MapGet("/v2/xfile/download", (string sign) => FileReply(s, sign));

            api.MapPost("/v2/upgrade/firmware/check/{did:int}", async (HttpContext c, int did) =>
            {
                var b = await Body(c.Request);
                var pid = Str(b, "product_id");
                if (s.Device(User(c), pid, did) == null)
                {
                    return NoDevice();
                }
                int.TryParse(Str(b, "current_version"), out var current);
                var task = s.Firmware.Where(f => Str(f, "product") == pid && Str(f, "identify") == Str(b, "identify")
                    && (int)f["target_version"] > current).OrderByDescending(f => (int)f["target_version"]).FirstOrDefault();
                if (task == null)
                {
                    return Error(4041013, "upgrade task not exists");
                }
                var file = Str(task, "file");
                var bytes = File.ReadAllBytes(Path.Combine(s.Folder, "firmware", file));
                int.TryParse(Str(b, "type"), out var type);
                int.TryParse(Str(b, "identify"), out var identify);
                return Results.Json(new
                {
                    id = file, product_id = pid, name = file, from_version = current, target_version = (int)task["target_version"],
                    target_version_url = $"{o.FirmwareUrl ?? Base(c.Request)}/v2/firmware/{file}", target_version_md5 = CloudState.Md5(bytes),
                    target_version_size = bytes.Length, status = 1, type, identify
                });
            });

            app.MapGet("/v2/firmware/{file}", (string file) => s.Firmware.Any(f => Str(f, "file") == file)
                ? Results.File(File.ReadAllBytes(Path.Combine(s.Folder, "firmware", file)), "application/octet-stream")
                : Error(4041006, "firmware not exists"));

            app.MapPost("/sim/mower/{sn}/{action}", (string sn, string action, string value) =>
            {
                var device = s.Mower(sn);
                return device == null ? NoDevice() : Results.Text(device.Mower.Simulate(action, value));
            });

            app.MapGet("/v1/api/Tools/GetToolsList", (HttpRequest r, string modelNumber, string brand) =>
                Results.Json(new JsonArray(Tools(s, modelNumber, brand, null).Select(t =>
                {
                    var tool = t.DeepClone();
                    tool["ImageUrl"] = Base(r) + Str(t, "ImageUrl");
                    return tool;
                }).ToArray())));

            app.MapGet("/v1/api/IdentifyCodes", () => Results.Json(new JsonObject
            {
                ["modify_date"] = Str(s.Tools, "modify_date"), ["count"] = s.Tools["identify_codes"].AsArray().Count,
                ["list"] = s.Tools["identify_codes"].DeepClone()
            }));

            app.MapGet("/v1/api/IdentifyCodes/{code}", (string code) =>
            {
                var found = s.Tools["identify_codes"].AsArray().FirstOrDefault(i => Str(i, "identification_code") == code);
                return found == null ? Error(4041017, "identify code not exists") : Results.Json(found);
            });

            app.MapGet("/v1/Home/ShowToolsList", (string modelNumber, string toolsModelNumber, string brand) =>
                Results.Content("<html><body><h1>Tools</h1><ul>" + string.Concat(Tools(s, modelNumber, brand, toolsModelNumber)
                    .Select(t => $"<li><b>{WebUtility.HtmlEncode(Str(t, "ToolsTitle"))}</b> ({WebUtility.HtmlEncode(Str(t, "ToolsModelNumber"))}): "
                        + WebUtility.HtmlEncode(Str(t, "ToolsDescription")) + "</li>")) + "</ul></body></html>", "text/html"));
        }

        private static IResult NoDevice() => Error(4041008, "device not exists");

        private static IResult Reply(CloudDevice device, Func<CloudDevice, JsonNode> answer)
        {
            if (device == null)
            {
                return NoDevice();
            }
            var node = answer(device);
            return node == null ? Results.Ok() : Results.Json(node);
        }

        private static IResult FileReply(CloudState s, string id)
        {
            if (id == null || !s.Files.TryGetValue(id, out var file))
            {
                return Error(4041017, "file not exists");
            }
            return Results.File(file.Data, new FileExtensionContentTypeProvider().TryGetContentType(file.Name, out var type)
                ? type : "application/octet-stream");
        }

        private static IEnumerable<JsonNode> Tools(CloudState s, string modelNumber, string brand, string toolsModelNumber) =>
            s.Tools["tools"].AsArray().Where(t =>
                (string.IsNullOrEmpty(brand) || string.Equals(Str(t, "Brand"), brand, StringComparison.OrdinalIgnoreCase))
                && (string.IsNullOrEmpty(modelNumber) || t["BatteryModels"].AsArray().Any(m => m.ToString() == modelNumber))
                && (string.IsNullOrEmpty(toolsModelNumber) || Str(t, "ToolsModelNumber") == toolsModelNumber));

        private static string Iso(DateTime time) => time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");

        // a position's time in China time (UTC+8) with a "Z", the way the app reads it
        private static string ChinaTime(DateTime utc) => Iso(utc.AddHours(8));
    }
}
