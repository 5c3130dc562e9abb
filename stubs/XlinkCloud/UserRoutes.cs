// Stands in for the Xlink IoT cloud: accounts, tokens, user info, privacy settings, geography lists and the app version record.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static XlinkCloud.CloudServer;

namespace XlinkCloud
{
    public static class UserRoutes
    {
        private static readonly string[] ProfileKeys = { "nickname", "remark", "tags", "avatar", "country", "province", "city", "gender", "age" };

        // the user the request names in its company; else the cloud's error for an unknown company or user
        private static IResult FindCompanyUser(CloudState s, JsonNode b, out CloudUser user)
        {
            user = s.FindUser(Str(b, "email"));
            return Str(b, "corp_id") != s.Options.CompanyId ? Error(4041010, "corp not exists")
                : user == null ? Error(4041011, "user not exists") : null;
        }

        public static void Map(WebApplication app, RouteGroupBuilder api, CloudState s)
        {
            app.MapPost("/v2/user_register", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var email = Str(b, "email");
                if (Str(b, "corp_id") != s.Options.CompanyId)
                {
                    return Error(4041010, "corp not exists");
                }
                if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(Str(b, "password")))
                {
                    return Error(4001002, "email and password required");
                }
                if (s.FindUser(email) != null)
                {
                    return Error(4001006, "email already registered");
                }
                var profile = new JsonObject
                {
                    ["nickname"] = Str(b, "nickname"), ["local_lang"] = Str(b, "local_lang"),
                    ["create_date"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'")
                };
                var user = s.AddUser(email.Trim(), Str(b, "password"), profile);
                return Results.Json(new { user_id = user.Id, email });
            });

            app.MapPost("/v2/user_auth", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var error = FindCompanyUser(s, b, out var user);
                if (error != null)
                {
                    return error;
                }
                if (user.Password != Str(b, "password"))
                {
                    return Error(4001007, "password error");
                }
                var t = s.Issue(user.Id);
                return Results.Json(new
                {
                    user_id = user.Id, access_token = t.AccessToken, refresh_token = t.RefreshToken,
                    expire_in = s.Options.TokenLifetimeSeconds, authorize = CloudState.NewKey()
                });
            });

            app.MapPost("/v2/user/token/refresh", async (HttpRequest r) =>
            {
                var t = s.Refresh(r.Headers["Access-Token"], Str(await Body(r), "refresh_token"));
                return t == null
                    ? Error(4001010, "refresh token error")
                    : Results.Json(new
                    {
                        access_token = t.AccessToken, refresh_token = t.RefreshToken,
                        expire_in = s.Options.TokenLifetimeSeconds.ToString()
                    });
            });

            app.MapPost("/v2/user/password/forgot", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var error = FindCompanyUser(s, b, out var user);
                if (error != null)
                {
                    return error;
                }
                s.PasswordMails.Add(user.Email);
                return Results.Ok();
            });

            api.MapGet("/v2/user/{id:int}", (HttpContext c, int id) =>
            {
                var user = User(c);
                if (user.Id != id)
                {
                    return Error(4031006, "no permission");
                }
                var info = (JsonObject)user.Profile.DeepClone();
                info["id"] = user.Id;
                info["email"] = user.Email;
                info["corp_id"] = s.Options.CompanyId;
                return Results.Json(info);
            });

            api.MapPut("/v2/user/{id:int}", async (HttpContext c, int id) =>
            {
                var user = User(c);
                if (user.Id != id)
                {
                    return Error(4031006, "no permission");
                }
                var b = await Body(c.Request);
                foreach (var key in ProfileKeys.Where(k => b[k] != null))
                {
                    user.Profile[key] = b[key].DeepClone();
                }
                return Results.Ok();
            });

            // the user's privacy settings in an app: the items as the app sent them
            api.MapPost("/v2/privacy/{appId:int}/user/settings", async (HttpContext c, int appId) =>
            {
                User(c).Privacy[appId] = (await Body(c.Request))["List"]?.DeepClone() ?? new JsonArray();
                return Results.Ok();
            });

            api.MapGet("/v2/privacy/{appId:int}/user/settings", (HttpContext c, int appId) =>
                Results.Json(new JsonObject { ["List"] = User(c).Privacy.TryGetValue(appId, out var list) ? list.DeepClone() : new JsonArray() }));

            api.MapPut("/v2/user/password/reset", async (HttpContext c) =>
            {
                var b = await Body(c.Request);
                var user = User(c);
                if (user.Password != Str(b, "old_password"))
                {
                    return Error(4001007, "password error");
                }
                if (string.IsNullOrEmpty(Str(b, "new_password")))
                {
                    return Error(4001002, "new password required");
                }
                user.Password = Str(b, "new_password");
                return Results.Ok();
            });

            api.MapPost("/v2/geography/{level}", async (HttpRequest r, string level) =>
            {
                var param = Str(await Body(r), "param");
                IEnumerable<JsonNode> places = level switch
                {
                    "countries" => s.Geography,
                    "provinces" => s.Geography.Where(p => Str(p, "code") == param).SelectMany(p => p["provinces"].AsArray()),
                    "cities" => s.Geography.SelectMany(p => p["provinces"].AsArray()).Where(p => Str(p, "code") == param)
                        .SelectMany(p => p["cities"].AsArray()),
                    _ => null
                };
                if (places == null)
                {
                    return Error(4041001, "url not found");
                }
                var kind = level == "countries" ? "country" : level == "provinces" ? "province" : "city";
                var list = places.Select(p => (JsonNode)new JsonObject
                {
                    [kind + "_code"] = Str(p, "code"), [kind + "_name"] = Str(p, "name"),
                    ["count"] = (p["provinces"] ?? p["cities"])?.AsArray().Count ?? 0
                }).ToArray();
                return Results.Json(new JsonObject { ["count"] = list.Length, ["list"] = new JsonArray(list) });
            });

            api.MapGet("/v2/plugin/{kind}/{appId}/latest", (string kind, string appId, string corp_id) =>
            {
                var ios = kind == "app_ios_ipa";
                if (!ios && kind != "app_android_apk" || appId != (ios ? s.Options.AppIdiOS : s.Options.AppIdAndroid)
                    || corp_id != s.Options.CompanyId)
                {
                    return Error(4041020, "app not exists");
                }
                var info = (JsonObject)s.AppVersion.DeepClone();
                if (ios)
                {
                    info["id"] = appId;
                }
                return Results.Json(info);
            });

            app.MapPut("/sim/app-version", async (HttpRequest r) =>
            {
                foreach (var pair in (await Body(r)).AsObject())
                {
                    s.AppVersion[pair.Key] = pair.Value?.DeepClone();
                }
                return Results.Json(s.AppVersion);
            });
        }
    }
}
