// Stand-in for the card gateways Credomatic, FAC and PowerTranz: authorises or declines from the card and amount it receives, and plays the 3-D Secure hand-off.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Stubs
{
    public static class CardGateway
    {
        public class Request
        {
            public string OrderId { get; set; }
            public string CardNumber { get; set; }
            public string ExpirationDate { get; set; }
            public string CVV { get; set; }
            public decimal Amount { get; set; }
            public string ReturnUrl { get; set; }
        }

        public class Answer
        {
            public int Response { get; set; }
            public string Response_code { get; set; }
            public string Responsetext { get; set; }
            public string Authcode { get; set; }
            public string Transactionid { get; set; }
            public string Orderid { get; set; }
            public string Avsresponse { get; set; }
            public string Cvvresponse { get; set; }
            public decimal Amount { get; set; }
            public string CardMask { get; set; }
        }

        class Recorded
        {
            public Answer Answer;
            public string ReturnUrl;
        }

        // The card that is always declined.
        const string DecliningCard = "4000000000000002";

        // Gateway name -> (OrderId -> recorded decision); each gateway keeps its own orders.
        static readonly Dictionary<string, Dictionary<string, Recorded>> Orders = new Dictionary<string, Dictionary<string, Recorded>>();
        static long lastTransaction = 100000;

        // POST {base}authorize, POST {base}3ds, POST {base}3ds/challenge, GET {base}transaction/{OrderId}; base = /{gateway}/
        public static void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string gateway = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)[0];
            string op = path.Substring(gateway.Length + 2);
            string method = ctx.Request.HttpMethod;
            Dictionary<string, Recorded> orders;
            if (!Orders.TryGetValue(gateway, out orders)) Orders[gateway] = orders = new Dictionary<string, Recorded>();

            if (method == "POST" && (op == "authorize" || op == "3ds"))
            {
                Request req = ReadRequest(ctx);
                if (req == null)
                {
                    Program.ReplyJson(ctx, 400, JsonConvert.SerializeObject(new { Response = 3, Response_code = "300", Responsetext = "Solicitud inválida" }));
                    return;
                }
                Answer answer = Decide(req);
                orders[req.OrderId] = new Recorded { Answer = answer, ReturnUrl = req.ReturnUrl };
                if (op == "authorize") Program.ReplyJson(ctx, 200, JsonConvert.SerializeObject(answer));
                else Program.Reply(ctx, 200, "text/html; charset=utf-8", Page(
                    ctx.Request.Url.Scheme + "://" + ctx.Request.Url.Authority + "/" + gateway + "/3ds/challenge",
                    new Dictionary<string, string> { { "OrderID", req.OrderId } }));
                return;
            }
            // The challenge step authenticates no one: it posts the result decided at the first
            // request straight to ReturnUrl, whereas real 3-D Secure has the card issuer
            // authenticate the cardholder before any result is returned.
            if (method == "POST" && op == "3ds/challenge")
            {
                string orderId = ReadForm(ctx, "OrderID");
                Recorded rec;
                if (orderId == null || !orders.TryGetValue(orderId, out rec))
                {
                    Program.Reply(ctx, 404, "text/plain; charset=utf-8", "Orden desconocida: " + orderId);
                    return;
                }
                Answer a = rec.Answer;
                Program.Reply(ctx, 200, "text/html; charset=utf-8", Page(rec.ReturnUrl, new Dictionary<string, string>
                {
                    { "OrderID", a.Orderid },
                    { "ResponseCode", a.Response.ToString(CultureInfo.InvariantCulture) },
                    { "ReasonCode", a.Response_code },
                    { "ReasonCodeDesc", a.Responsetext },
                    { "AuthCode", a.Authcode },
                    { "ReferenceNo", a.Transactionid },
                }));
                return;
            }
            if (method == "GET" && op.StartsWith("transaction/", StringComparison.Ordinal))
            {
                string orderId = Uri.UnescapeDataString(op.Substring("transaction/".Length));
                Recorded rec;
                if (orders.TryGetValue(orderId, out rec)) Program.ReplyJson(ctx, 200, JsonConvert.SerializeObject(rec.Answer));
                else Program.ReplyJson(ctx, 404, JsonConvert.SerializeObject(new { Response = 3, Response_code = "300", Responsetext = "Orden desconocida", Orderid = orderId }));
                return;
            }
            Program.ReplyJson(ctx, 404, JsonConvert.SerializeObject(new { Response = 3, Response_code = "300", Responsetext = "Operación desconocida" }));
        }

        // The rules, in order: card, amount, expiry, CVV, the declining card, else approved.
        static Answer Decide(Request req)
        {
            string card = req.CardNumber ?? "";
            var a = new Answer { Orderid = req.OrderId, Amount = req.Amount, CardMask = Mask(card), Avsresponse = "N", Cvvresponse = "N" };
            if (!AllDigits(card) || card.Length < 13 || card.Length > 19 || !Luhn(card)) return Fail(a, 3, "300", "Tarjeta inválida");
            if (req.Amount <= 0) return Fail(a, 3, "300", "Monto inválido");
            if (Expired(req.ExpirationDate)) return Fail(a, 2, "200", "Tarjeta vencida");
            string cvv = req.CVV ?? "";
            if (!AllDigits(cvv) || cvv.Length < 3 || cvv.Length > 4) return Fail(a, 2, "200", "CVV inválido");
            if (card == DecliningCard) return Fail(a, 2, "200", "Transacción declinada");
            // Approval here rests only on the fields of the request. No balance, limit or fraud
            // check is made, so any valid card other than DecliningCard is approved for any
            // positive amount, unlike a live issuer, which can decline such a card.
            a.Response = 1;
            a.Response_code = "100";
            a.Responsetext = "Transacción aprobada";
            // The code comes from a local hash, not from a card issuer as it would through a real
            // gateway.
            a.Authcode = AuthCode(req.OrderId, req.Amount);
            a.Transactionid = Interlocked.Increment(ref lastTransaction).ToString(CultureInfo.InvariantCulture);
            // Request carries no billing address, yet every approval reports AVS "Y" and CVV "M"
            // as fixed values. A real gateway takes these results from the issuer's check of the
            // address and CVV.
            a.Avsresponse = "Y";
            a.Cvvresponse = "M";
            return a;
        }

        static Answer Fail(Answer a, int response, string code, string text)
        {
            a.Response = response;
            a.Response_code = code;
            a.Responsetext = text;
            return a;
        }

        static bool AllDigits(string s)
        {
            return s.Length > 0 && s.All(c => c >= '0' && c <= '9');
        }

        static bool Luhn(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int d = digits[digits.Length - 1 - i] - '0';
                if (i % 2 == 1) { d *= 2; if (d > 9) d -= 9; }
                sum += d;
            }
            return sum % 10 == 0;
        }

        // MMYY is good through the last day of that month (year 20YY).
        static bool Expired(string mmyy)
        {
            if (mmyy == null || mmyy.Length != 4 || !AllDigits(mmyy)) return true;
            int month = int.Parse(mmyy.Substring(0, 2)), year = 2000 + int.Parse(mmyy.Substring(2, 2));
            if (month < 1 || month > 12) return true;
            return new DateTime(year, month, 1).AddMonths(1) <= DateTime.Today;
        }

        static string Mask(string card)
        {
            return AllDigits(card) && card.Length >= 10 ? card.Substring(0, 6) + "******" + card.Substring(card.Length - 4) : null;
        }

        // Six digits from a hash of the order and the amount: the same order and amount always give the same code.
        static string AuthCode(string orderId, decimal amount)
        {
            using (var md5 = MD5.Create())
            {
                byte[] h = md5.ComputeHash(Encoding.UTF8.GetBytes(orderId + "|" + amount.ToString("0.00", CultureInfo.InvariantCulture)));
                return (BitConverter.ToUInt32(h, 0) % 1000000).ToString("D6", CultureInfo.InvariantCulture);
            }
        }

        // The JSON body, or null when it is not a JSON object with an OrderId.
        static Request ReadRequest(HttpListenerContext ctx)
        {
            try
            {
                Request req = JsonConvert.DeserializeObject<Request>(ReadBody(ctx));
                return req != null && !string.IsNullOrEmpty(req.OrderId) ? req : null;
            }
            catch (JsonException) { return null; }
        }

        // One field of an application/x-www-form-urlencoded body.
        static string ReadForm(HttpListenerContext ctx, string name)
        {
            foreach (string pair in ReadBody(ctx).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == name) return WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return null;
        }

        static string ReadBody(HttpListenerContext ctx)
        {
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) return reader.ReadToEnd();
        }

        // A page whose form posts the hidden fields to action (no action when none) as soon as it loads.
        static string Page(string action, Dictionary<string, string> fields)
        {
            var sb = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>3-D Secure</title></head><body>\n");
            sb.Append("<form method=\"post\"");
            if (!string.IsNullOrEmpty(action)) sb.Append(" action=\"" + WebUtility.HtmlEncode(action) + "\"");
            sb.Append(">\n");
            foreach (var f in fields)
                sb.Append("<input type=\"hidden\" name=\"" + f.Key + "\" value=\"" + WebUtility.HtmlEncode(f.Value ?? "") + "\">\n");
            sb.Append("<noscript><button type=\"submit\">Continuar</button></noscript>\n</form>\n");
            sb.Append("<script>document.forms[0].submit();</script>\n</body></html>\n");
            return sb.ToString();
        }
    }
}
