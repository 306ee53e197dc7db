// Stand-in HTTP server for the outside services this back end calls. It stands in for:
//   /meckano/...    the Meckano time-clock API (users, times-entries, breaks; header "token")
//   /whatsapp/...   the WhatsApp Cloud API (POST {phoneId}/messages; Bearer token)
//   /pelecard/...   the Pelecard card gateway (services/ConvertToToken; declines unless told to approve)
//   /api/...        customers' API-distribution URLs (any GET)
//   /recordings/... call-recording downloads (files in <dataFolder>/recordings)
//   /listen/...     recordings that the service copied for listening (<dataFolder>/listen/CUSTOMER/NAME.mp3)
// Usage: mono StandIn.exe <port> <dataFolder> <meckanoToken>. It listens on http://127.0.0.1:<port>/
// and records what it receives as JSON lines in <dataFolder>: meckano-entries.log,
// whatsapp-messages.log, pelecard-requests.log, api-requests.log.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    static class Program
    {
        static string dataFolder;
        static string meckanoToken;
        static bool pelecardApproves;

        class Reply { public int Status; public string ContentType; public byte[] Body; }

        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: mono StandIn.exe <port> <dataFolder> <meckanoToken>");
                return 2;
            }
            int port = int.Parse(args[0]);
            dataFolder = Path.GetFullPath(args[1]);
            meckanoToken = args[2];
            Directory.CreateDirectory(Path.Combine(dataFolder, "recordings"));

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("StandIn listening on http://127.0.0.1:" + port + "/, data in " + dataFolder);

            // One request at a time; Ctrl-C or SIGTERM ends the process.
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Reply reply;
                try
                {
                    reply = Handle(context.Request);
                }
                catch (Exception ex)
                {
                    reply = Json(500, new JObject { ["error"] = ex.Message });
                }
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.RawUrl + " -> " + reply.Status);
                try
                {
                    context.Response.StatusCode = reply.Status;
                    context.Response.ContentType = reply.ContentType;
                    context.Response.ContentLength64 = reply.Body.Length;
                    context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                    context.Response.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("reply failed: " + ex.Message);
                }
            }
        }

        static Reply Handle(HttpListenerRequest req)
        {
            string path = req.Url.AbsolutePath;
            if (path.StartsWith("/meckano/")) return Meckano(req, path.Substring("/meckano".Length));
            if (path.StartsWith("/whatsapp/")) return Whatsapp(req, path.Split('/'));
            if (path.StartsWith("/pelecard/")) return Pelecard(req, path.Substring("/pelecard".Length));
            if (path.StartsWith("/api/")) return Api(req);
            if (path.StartsWith("/recordings/")) return Recording(req, "recordings", Uri.UnescapeDataString(path.Substring("/recordings/".Length)));
            if (path.StartsWith("/listen/")) return Listen(req, Uri.UnescapeDataString(path.Substring("/listen/".Length)).Split('/'));
            return Text(404, "not found");
        }

        // ---- Meckano time clock ----
        static Reply Meckano(HttpListenerRequest req, string route)
        {
            if (req.Headers["token"] != meckanoToken)
                return Json(401, new JObject { ["status"] = false, ["message"] = "invalid token" });

            if (req.HttpMethod == "GET" && route.StartsWith("/users/"))
            {
                JObject user = FindMeckanoUser(route.Substring("/users/".Length));
                if (user == null)
                    return Json(404, new JObject { ["status"] = false, ["message"] = "user not found" });
                JObject data = new JObject { ["id"] = user["id"], ["email"] = user["email"], ["firstName"] = user["firstName"], ["lastName"] = user["lastName"] };
                return Json(200, new JObject { ["status"] = true, ["data"] = data });
            }

            if (req.HttpMethod == "POST" && (route == "/times-entries" || route == "/breaks"))
            {
                string flag = route == "/breaks" ? "onBreak" : "isOut";
                JObject body = ReadJson(req);
                JToken tag = body?["workerTag"];
                JToken value = body?[flag];
                if (tag == null || tag.Type != JTokenType.Integer || value == null || value.Type != JTokenType.Boolean)
                    return Json(400, new JObject { ["status"] = false, ["message"] = "workerTag and " + flag + " are required" });
                if (FindMeckanoUser(tag.ToString()) == null)
                    return Json(404, new JObject { ["status"] = false, ["message"] = "unknown workerTag " + tag });

                const string file = "meckano-entries.log";
                int id = NextId(file);
                Append(file, new JObject { ["id"] = id, ["time"] = Now(), ["kind"] = route.Substring(1), ["workerTag"] = tag, [flag] = value });
                return Json(200, new JObject { ["status"] = true, ["data"] = new JObject { ["id"] = id, ["workerTag"] = tag, [flag] = value } });
            }
            return Json(404, new JObject { ["status"] = false, ["message"] = "no such route" });
        }

        // The users file: <dataFolder>/meckano-users.json when present, else the one beside the program.
        static JObject FindMeckanoUser(string workerTag)
        {
            string file = Path.Combine(dataFolder, "meckano-users.json");
            if (!File.Exists(file))
                file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "meckano-users.json");
            JArray users = JArray.Parse(File.ReadAllText(file));
            return users.OfType<JObject>().FirstOrDefault(u => (string)u["workerTag"] == workerTag.Trim());
        }

        // ---- WhatsApp Cloud API: POST /whatsapp/{phoneId}/messages ----
        static Reply Whatsapp(HttpListenerRequest req, string[] parts)
        {
            // parts: "", "whatsapp", phoneId, "messages"
            if (req.HttpMethod != "POST" || parts.Length != 4 || parts[2] == "" || parts[3] != "messages")
                return GraphError(404, "Unknown path components", "GraphMethodException", 100);
            string auth = req.Headers["Authorization"] ?? "";
            string token = auth.StartsWith("Bearer ") ? auth.Substring("Bearer ".Length).Trim() : "";
            // Any non-empty bearer token is accepted and logged here, whereas the WhatsApp Cloud
            // API checks the token and answers 401 with an OAuthException for an invalid one.
            if (token == "")
                return GraphError(401, "An access token is required to request this resource.", "OAuthException", 190);

            JObject body = ReadJson(req);
            string to = (string)body?["to"];
            string text = (string)(body?["text"] as JObject)?["body"];
            if ((string)body?["messaging_product"] != "whatsapp" || string.IsNullOrWhiteSpace(to) || string.IsNullOrEmpty(text))
                return GraphError(400, "(#100) messaging_product \"whatsapp\", to and text.body are required", "OAuthException", 100);

            const string file = "whatsapp-messages.log";
            int n = NextId(file);
            // The message id is built from the running line count of the log and a hash of phone
            // id, recipient and text, so the same message sent as the same log line gets the same
            // id on every run, unlike the opaque ids the Cloud API returns.
            string wamid = "wamid.STANDIN" + n + "." + Hash(parts[2] + "|" + to + "|" + text, 16);
            Append(file, new JObject
            {
                ["id"] = wamid, ["time"] = Now(), ["phoneId"] = parts[2], ["token"] = token,
                ["to"] = to, ["type"] = (string)body["type"], ["body"] = text
            });
            string waId = new string(to.Where(char.IsDigit).ToArray());
            return Json(200, new JObject { ["messaging_product"] = "whatsapp",
                ["contacts"] = new JArray(new JObject { ["input"] = to, ["wa_id"] = waId }), ["messages"] = new JArray(new JObject { ["id"] = wamid }) });
        }

        static Reply GraphError(int status, string message, string type, int code)
        {
            return Json(status, new JObject { ["error"] = new JObject { ["message"] = message, ["type"] = type, ["code"] = code } });
        }

        // ---- Pelecard card gateway ----
        static Reply Pelecard(HttpListenerRequest req, string route)
        {
            if (req.HttpMethod == "POST" && (route == "/approve" || route == "/decline"))
            {
                pelecardApproves = route == "/approve";
                return Json(200, new JObject { ["approve"] = pelecardApproves });
            }
            if (req.HttpMethod != "POST" || route != "/services/ConvertToToken")
                return Text(404, "not found");

            JObject body = ReadJson(req);
            string card = ((string)body?["creditCard"] ?? "").Trim();
            string expiry = ((string)body?["creditCardDateMmYy"] ?? "").Trim();
            string code, message, token = null;
            // No past expiry date is refused here and no issuer is asked, so a well-formed card
            // gets code 000 or 033 from the approve flag alone; for example "4580000000001234"
            // with "1230" gives 033 until /approve is posted, and "1330" gives 003 because month
            // 13 fails ValidExpiry.
            if (card.Length < 8 || card.Length > 19 || !card.All(char.IsDigit) || !ValidExpiry(expiry))
                { code = "003"; message = "invalid card number or expiry date"; }
            else if (!pelecardApproves)
                { code = "033"; message = "card declined"; }
            else
                { code = "000"; message = "operation success"; token = "TK" + card.Substring(card.Length - 4) + Hash(card, 10); }
            Append("pelecard-requests.log", new JObject
            {
                ["time"] = Now(), ["terminalNumber"] = body?["terminalNumber"], ["user"] = body?["user"],
                ["cardLast4"] = card.Length >= 4 ? card.Substring(card.Length - 4) : card,
                ["creditCardDateMmYy"] = expiry, ["StatusCode"] = code, ["Token"] = token
            });
            return Json(200, new JObject { ["StatusCode"] = code, ["ErrorMessage"] = message,
                ["ResultData"] = token == null ? null : new JObject { ["Token"] = token } });
        }

        static bool ValidExpiry(string mmyy)
        {
            int month;
            return mmyy.Length == 4 && mmyy.All(char.IsDigit) && int.TryParse(mmyy.Substring(0, 2), out month) && month >= 1 && month <= 12;
        }

        // ---- customers' API-distribution URLs ----
        static Reply Api(HttpListenerRequest req)
        {
            if (req.HttpMethod != "GET")
                return Text(405, "method not allowed");
            const string file = "api-requests.log";
            int id = NextId(file);
            Append(file, new JObject
            {
                ["id"] = id, ["time"] = Now(), ["rawUrl"] = req.RawUrl,
                ["path"] = Uri.UnescapeDataString(req.Url.AbsolutePath),
                ["query"] = Uri.UnescapeDataString(req.Url.Query.TrimStart('?').Replace('+', ' '))
            });
            return Json(200, new JObject { ["status"] = "received", ["id"] = id });
        }

        // ---- call recordings: GET /recordings/NAME.mp3 from <dataFolder>/recordings (or another folder of it) ----
        static Reply Recording(HttpListenerRequest req, string folder, string name)
        {
            bool plainName = name.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase) && !name.Contains("..")
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.IndexOfAny(new[] { '/', '\\' }) < 0;
            string file = Path.Combine(dataFolder, folder, name);
            if (req.HttpMethod != "GET" || !plainName || !File.Exists(file))
                return Text(404, "not found");
            return new Reply { Status = 200, ContentType = "audio/mpeg", Body = File.ReadAllBytes(file) };
        }

        // ---- copied recordings: GET /listen/CUSTOMER/NAME.mp3 from <dataFolder>/listen/CUSTOMER ----
        static Reply Listen(HttpListenerRequest req, string[] parts)
        {
            if (parts.Length != 2 || parts[0].Length == 0 || !parts[0].All(char.IsDigit))
                return Text(404, "not found");
            return Recording(req, Path.Combine("listen", parts[0]), parts[1]);
        }

        // ---- helpers ----
        static JObject ReadJson(HttpListenerRequest req)
        {
            using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8))
            {
                try { return JObject.Parse(reader.ReadToEnd()); }
                catch (JsonException) { return null; }
            }
        }

        static int NextId(string file)
        {
            string path = Path.Combine(dataFolder, file);
            return (File.Exists(path) ? File.ReadAllLines(path).Count(l => l.Trim() != "") : 0) + 1;
        }

        static void Append(string file, JObject entry)
        {
            File.AppendAllText(Path.Combine(dataFolder, file), entry.ToString(Formatting.None) + "\n", new UTF8Encoding(false));
        }

        static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff");
        }

        static string Hash(string text, int length)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return string.Concat(bytes.Select(b => b.ToString("X2"))).Substring(0, length);
            }
        }

        static Reply Json(int status, JObject body)
        {
            return new Reply { Status = status, ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(body.ToString(Formatting.None)) };
        }

        static Reply Text(int status, string body)
        {
            return new Reply { Status = status, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(body) };
        }
    }
}
