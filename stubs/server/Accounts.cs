// Stands in for the game's REST server: the installation routes (registration and token renew,
// both signed with the client's HMAC checksum) and the player routes (players/me, e-mail
// registration with its confirmation mail, password recovery, login, Facebook login/link/unlink,
// friends upload, logout) and the player's storage objects (storage/object/me/ID), as
// TELRONEXManager.cs, TELRONEXAccountManager.cs and LikeUsOnFacebook.cs call them.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class GameServer
    {
        Game FindGame(string gameId)
        {
            Game g;
            if (gameId == null || !Games.TryGetValue(gameId, out g)) throw new ApiError(404, 40401, "unknown game " + gameId);
            return g;
        }

        /// <summary>The checksum must be the HMAC the client builds from the game's API key.</summary>
        static void CheckChecksum(Request req, Game g, string message)
        {
            string given = req.Arg("checksum");
            if (string.IsNullOrEmpty(given)) throw new ApiError(401, 40105, "checksum missing");
            if (!string.Equals(given, Checksum(g.ApiKey, message), StringComparison.OrdinalIgnoreCase))
                throw new ApiError(401, 40105, "checksum does not match");
        }

        Response InstallationJson(Installation inst)
        {
            return Json(new JObject
            {
                ["id"] = inst.Id,
                ["accessToken"] = inst.AccessToken,
                ["accessTokenExpiry"] = FormatTime(inst.AccessTokenExpiry),
            });
        }

        // POST games/{gameId}/installations?checksum=HMAC(gameId)
        Response RegisterInstallation(Request req, string gameId)
        {
            Game g = FindGame(gameId);
            CheckChecksum(req, g, g.Id);
            JObject body = JsonObject(req);
            Installation inst = new Installation
            {
                Id = NewId(),
                GameId = g.Id,
                PlatformFamily = Required(body, "platformFamily"),
                DeviceName = (string)body["deviceName"],
                PlatformName = (string)body["platformName"],
                AccessToken = NewToken(),
                AccessTokenExpiry = Now + TokenLifetime,
            };
            Installations[inst.Id] = inst;
            return InstallationJson(inst);
        }

        // POST games/{gameId}/installations/{id}/renew?checksum=HMAC(gameId + "/" + id)
        Response RenewInstallation(Request req, string gameId, string installationId)
        {
            Game g = FindGame(gameId);
            CheckChecksum(req, g, g.Id + "/" + installationId);
            Installation inst;
            if (!Installations.TryGetValue(installationId, out inst) || inst.GameId != g.Id)
                throw new ApiError(404, 40402, "unknown installation " + installationId);
            inst.AccessToken = NewToken();
            inst.AccessTokenExpiry = Now + TokenLifetime;
            return InstallationJson(inst);
        }

        // GET players/me: answers for any live token (the client validates its token with it);
        // the fields are empty while no player is logged in on the installation.
        Response PlayerMe(Request req)
        {
            Installation inst = Authorize(req);
            return Json(PlayerJson(LoggedIn(inst)));
        }

        Player FindByEmail(string gameId, string email)
        {
            foreach (Player p in Players.Values)
                if (p.GameId == gameId && p.HasAccount && string.Equals(p.Email, email, StringComparison.OrdinalIgnoreCase)) return p;
            return null;
        }

        Player FindByFacebook(string gameId, string facebookId)
        {
            foreach (Player p in Players.Values)
                if (p.GameId == gameId && p.FacebookId == facebookId) return p;
            return null;
        }

        void SendMail(string to, string kind, string token, string link)
        {
            Mail mail = new Mail { To = to, Kind = kind, Token = token, Link = link };
            Mails.Add(mail);
            Action<Mail> sent = MailSent;
            if (sent != null) sent(mail);
        }

        void SendConfirmation(Player p)
        {
            SendMail(p.Email, "confirm", p.ConfirmToken, Url + "/rest/api/players/registration/confirm?token=" + p.ConfirmToken);
        }

        // POST players/registration {gameId, email, password, displayName, data{birthday, gender}}
        Response RegisterPlayer(Request req)
        {
            JObject body = JsonObject(req);
            Game g = FindGame((string)body["gameId"]);
            string email = Required(body, "email");
            string password = Required(body, "password");
            if (!email.Contains("@")) throw new ApiError(400, 40001, "not an e-mail address: " + email);
            if (FindByEmail(g.Id, email) != null) throw new ApiError(400, 40102, "e-mail already registered");
            Player p = new Player
            {
                Id = NewId(),
                GameId = g.Id,
                Email = email,
                Password = password,
                DisplayName = (string)body["displayName"] ?? "",
                ConfirmToken = NewToken(),
            };
            // The registration data is what GetPlayerRegistrationData reads back later.
            if (body["data"] is JObject data) p.Storage["registration-data"] = data.ToString(Newtonsoft.Json.Formatting.None);
            Players[p.Id] = p;
            SendConfirmation(p);
            return Json(PlayerJson(p));
        }

        // POST players/registration/resend {gameId, email}
        Response ResendConfirmation(Request req)
        {
            JObject body = JsonObject(req);
            Game g = FindGame((string)body["gameId"]);
            Player p = FindByEmail(g.Id, Required(body, "email"));
            if (p == null) throw new ApiError(404, 40403, "unknown player");
            if (p.Confirmed) throw new ApiError(400, 40003, "e-mail already confirmed");
            SendConfirmation(p);
            return Json(new JObject());
        }

        // GET players/registration/confirm?token=: the link of the confirmation mail.
        Response ConfirmRegistration(Request req)
        {
            string token = req.Arg("token");
            foreach (Player p in Players.Values)
            {
                if (string.IsNullOrEmpty(token) || p.ConfirmToken != token) continue;
                p.Confirmed = true;
                return Json(PlayerJson(p));
            }
            throw new ApiError(404, 40407, "unknown confirmation token");
        }

        // POST players/password/recovery/begin, form email=&game=
        Response BeginPasswordRecovery(Request req)
        {
            Dictionary<string, string> form = Form(req);
            Game g = FindGame(Required(form, "game"));
            Player p = FindByEmail(g.Id, Required(form, "email"));
            if (p == null) throw new ApiError(404, 40403, "unknown player");
            p.RecoveryToken = NewToken();
            SendMail(p.Email, "recovery", p.RecoveryToken, Url + "/rest/api/players/password/recovery/end?token=" + p.RecoveryToken);
            return Json(new JObject());
        }

        // POST players/password/recovery/end, form token=&password=: the recovery mail's step.
        Response EndPasswordRecovery(Request req)
        {
            Dictionary<string, string> form = Form(req);
            string token = req.Arg("token") ?? Required(form, "token");
            string password = Required(form, "password");
            foreach (Player p in Players.Values)
            {
                if (p.RecoveryToken != token) continue;
                p.Password = password;
                p.RecoveryToken = null;
                return Json(PlayerJson(p));
            }
            throw new ApiError(404, 40407, "unknown recovery token");
        }

        // POST players/login, form email=&password=, on the installation's token
        Response Login(Request req)
        {
            Installation inst = Authorize(req);
            Dictionary<string, string> form = Form(req);
            Player p = FindByEmail(inst.GameId, Required(form, "email"));
            if (p == null) throw new ApiError(404, 40403, "unknown player");
            string password;
            form.TryGetValue("password", out password);
            if (p.Password != password) throw new ApiError(401, 40103, "wrong password");
            if (!p.Confirmed) throw new ApiError(401, 40104, "e-mail not confirmed");
            inst.PlayerId = p.Id;
            return Json(PlayerJson(p));
        }

        /// <summary>The player of this Facebook id, made (without an e-mail account) if there is none.</summary>
        Player FacebookPlayer(string gameId, string facebookId)
        {
            Player p = FindByFacebook(gameId, facebookId);
            if (p != null) return p;
            p = new Player { Id = NewId(), GameId = gameId, FacebookId = facebookId, Confirmed = true };
            Players[p.Id] = p;
            return p;
        }

        // POST players/login/facebook, form facebookAccessToken=&facebookId=
        Response LoginFacebook(Request req)
        {
            Installation inst = Authorize(req);
            Dictionary<string, string> form = Form(req);
            Required(form, "facebookAccessToken");
            Player p = FacebookPlayer(inst.GameId, Required(form, "facebookId"));
            inst.PlayerId = p.Id;
            return Json(PlayerJson(p));
        }

        // POST players/logout: the installation's player and token are dropped.
        Response Logout(Request req)
        {
            Installation inst = Authorize(req);
            inst.PlayerId = null;
            inst.AccessToken = null;
            return Json(new JObject());
        }

        // POST players/me/facebook/link, form facebookAccessToken=&facebookId=&force=
        // A Facebook id held by another e-mail account is refused (400, the client's "account used");
        // one held by a Facebook-only player moves over when force is true.
        Response LinkFacebook(Request req)
        {
            Installation inst = Authorize(req);
            Dictionary<string, string> form = Form(req);
            Required(form, "facebookAccessToken");
            string facebookId = Required(form, "facebookId");
            string forceText;
            bool force = form.TryGetValue("force", out forceText) && string.Equals(forceText, "true", StringComparison.OrdinalIgnoreCase);

            Player me = LoggedIn(inst);
            if (me == null)
            {
                me = FacebookPlayer(inst.GameId, facebookId);
                inst.PlayerId = me.Id;
                return Json(PlayerJson(me));
            }
            Player owner = FindByFacebook(inst.GameId, facebookId);
            if (owner == me) return Json(PlayerJson(me));
            if (owner != null && (!force || owner.HasAccount)) throw new ApiError(400, 40002, "facebook account linked to another player");
            if (!string.IsNullOrEmpty(me.FacebookId) && !force) throw new ApiError(400, 40002, "player linked to another facebook account");
            if (owner != null) owner.FacebookId = null;
            me.FacebookId = facebookId;
            return Json(PlayerJson(me));
        }

        // POST players/me/facebook/unlink: answers the player id and whether an e-mail account
        // remains; a Facebook-only player is logged out by it.
        Response UnlinkFacebook(Request req)
        {
            Installation inst;
            Player me = Me(req, out inst);
            if (string.IsNullOrEmpty(me.FacebookId)) throw new ApiError(400, 40004, "player has no facebook link");
            me.FacebookId = null;
            if (!me.HasAccount) inst.PlayerId = null;
            return Json(new JObject { ["id"] = me.Id, ["accountPresent"] = me.HasAccount });
        }

        // POST players/me/facebook/friends, a JSON array of Facebook ids
        Response UploadFacebookFriends(Request req)
        {
            Installation inst;
            Player me = Me(req, out inst);
            JArray arr = ParseJson(req) as JArray;
            if (arr == null) throw new ApiError(400, 40001, "body is not a JSON array");
            List<string> friends = new List<string>();
            foreach (JToken t in arr)
                if (t.Type == JTokenType.String && !friends.Contains((string)t)) friends.Add((string)t);
            me.FacebookFriends = friends;
            return Json(new JArray(friends.ToArray()));
        }

        // GET storage/object/me/{id}: the text last written, or 404 (which the client takes as "none").
        Response ReadObject(Request req, string objectId)
        {
            Installation inst;
            Player me = Me(req, out inst);
            string body;
            if (!me.Storage.TryGetValue(objectId, out body)) throw new ApiError(404, 40404, "no storage object " + objectId);
            return new Response { Body = body };
        }

        // PUT storage/object/me/{id} (sent as POST with Telronex-Http-Method-Override: PUT)
        Response WriteObject(Request req, string objectId)
        {
            Installation inst;
            Player me = Me(req, out inst);
            if (string.IsNullOrEmpty(req.Body)) throw new ApiError(400, 40001, "empty storage object");
            me.Storage[objectId] = req.Body;
            return new Response { Body = req.Body };
        }
    }
}
