// Stand-in for the miles provider of Prilevo: checks the one-time code of a phone's account and debits its miles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class Miles
    {
        public class Account
        {
            public string Otp { get; set; }
            public int Balance { get; set; }
        }

        // msisdn -> account, read once from miles-accounts.json beside the exe; debits stay in memory.
        static readonly Dictionary<string, Account> Accounts = JsonConvert.DeserializeObject<Dictionary<string, Account>>(
            File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "miles-accounts.json")));
        static int authorization;

        // POST /miles/redeem {"Msisdn","Otp","Miles","OrderId"}
        public static void Handle(HttpListenerContext ctx)
        {
            if (ctx.Request.Url.AbsolutePath != "/miles/redeem" || ctx.Request.HttpMethod != "POST")
            {
                Program.ReplyJson(ctx, 404, JsonConvert.SerializeObject(new { Ok = false, Message = "Operación desconocida" }));
                return;
            }
            JObject body;
            try
            {
                using (var reader = new StreamReader(ctx.Request.InputStream))
                    body = JObject.Parse(reader.ReadToEnd());
            }
            catch (JsonException)
            {
                Program.ReplyJson(ctx, 400, JsonConvert.SerializeObject(new { Ok = false, Message = "Solicitud inválida" }));
                return;
            }
            Account account;
            int miles = (int?)body["Miles"] ?? 0;
            string answer;
            lock (Accounts)
            {
                if (!Accounts.TryGetValue((string)body["Msisdn"] ?? "", out account) || account.Otp != (string)body["Otp"])
                    answer = JsonConvert.SerializeObject(new { Ok = false, Message = "OTP inválido" });
                else if (miles <= 0 || account.Balance < miles)
                    answer = JsonConvert.SerializeObject(new { Ok = false, Message = "Millas insuficientes", account.Balance });
                else
                {
                    account.Balance -= miles;
                    answer = JsonConvert.SerializeObject(new { Ok = true, account.Balance, Authorization = "MIL-" + (++authorization) });
                }
            }
            Program.ReplyJson(ctx, 200, answer);
        }
    }
}
