// Stand-in for the carrier's billing and subscription server: registration SMS, codes, subscription, telco and promo checks, mystery box rewards.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace Telco
{
    public static class TelcoServer
    {
        class Account
        {
            public string sms;
            public bool subscribed;
            public int boxes;
            public float drawnAt = -1f;
        }

        static readonly string[] globe = { "0905", "0906", "0915", "0916", "0917", "0926", "0927", "0935", "0936", "0937", "0945", "0953", "0954", "0955", "0956", "0965", "0966", "0967", "0975", "0977", "0995", "0996", "0997" };
        static readonly string[] smart = { "0907", "0908", "0909", "0910", "0912", "0918", "0919", "0920", "0921", "0922", "0923", "0925", "0928", "0929", "0930", "0932", "0933", "0938", "0939", "0946", "0947", "0948", "0949", "0950", "0951", "0961", "0998", "0999" };

        static HttpListener listener;
        static string baseUrl;
        static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        static readonly Random random = new Random();

        public static string Start()
        {
            if (listener != null)
                return baseUrl;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            baseUrl = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            HttpListener current = listener;
            Thread thread = new Thread(() => Serve(current));
            thread.IsBackground = true;
            thread.Start();
            return baseUrl;
        }

        public static void Stop()
        {
            if (listener == null)
                return;
            listener.Close();
            listener = null;
        }

        public static void Reset()
        {
            lock (accounts)
                accounts.Clear();
        }

        public static void SetSubscribed(string number, bool subscribed)
        {
            lock (accounts)
                Get(number).subscribed = subscribed;
        }

        public static string LastSms(string number)
        {
            lock (accounts)
                return accounts.ContainsKey(number) ? accounts[number].sms : null;
        }

        static Account Get(string number)
        {
            if (!accounts.ContainsKey(number))
                accounts[number] = new Account();
            return accounts[number];
        }

        static string Carrier(string number)
        {
            string prefix = number.Length == 11 ? number.Substring(0, 4) : string.Empty;
            if (Array.IndexOf(globe, prefix) >= 0)
                return "globe";
            return Array.IndexOf(smart, prefix) >= 0 ? "smart" : "unknown";
        }

        static void Serve(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = l.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                NameValueCollection form;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    form = HttpUtility.ParseQueryString(reader.ReadToEnd());
                int status = 200;
                string answer;
                lock (accounts)
                    answer = Answer(context.Request.Url.AbsolutePath.Trim('/'), form);
                if (answer == null)
                {
                    status = 400;
                    answer = "unknown request";
                }
                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static string Answer(string path, NameValueCollection form)
        {
            string number = form["number"] ?? form["n"] ?? string.Empty;
            switch (path)
            {
                case "telcocheck":
                    return Carrier(number);
                case "promo":
                    return Carrier(number) == "unknown" ? "811" : "812";
                case "jsp":
                    return Jsp(form["transType"], number, form);
            }
            return null;
        }

        static string Jsp(string transType, string number, NameValueCollection form)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data["OK"] = "1";
            data["trial"] = string.Empty;
            data["dailyReward"] = string.Empty;
            data["reward"] = string.Empty;
            data["rewardType"] = string.Empty;
            Account account = Get(number);
            switch (transType)
            {
                case "4":
                    if (Carrier(number) == "unknown")
                    {
                        data["OK"] = "Not a globe or smart number";
                        break;
                    }
                    account.sms = random.Next(100000, 1000000).ToString();
                    Console.WriteLine("SMS to " + number + ": Your verification code is " + account.sms);
                    break;
                case "7":
                    if (account.sms == null || form["codes"] != account.sms)
                        data["OK"] = "Invalid code";
                    break;
                case "3":
                    data["trial"] = account.subscribed ? "4" : "2";
                    data["dailyReward"] = account.subscribed ? "1" : "0";
                    break;
                case "2":
                    if (!account.subscribed)
                        data["OK"] = "Insufficient balance";
                    break;
                case "1":
                    // The box's ticket report (the tickets the game gave for a draw answered "2") is no draw: it
                    // comes at once after that draw. This server's clock runs with game time, as PlayFabServer's does.
                    if (account.drawnAt >= 0 && UnityEngine.Time.time - account.drawnAt < 1f)
                    {
                        account.drawnAt = -1f;
                        break;
                    }
                    account.boxes++;
                    if (account.boxes % 3 == 0)
                    {
                        data["reward"] = "1";
                        data["OK"] = "0";
                        data["rewardType"] = account.boxes % 6 == 0 ? "gadget" : "load";
                    }
                    else
                    {
                        data["reward"] = "2";
                        account.drawnAt = UnityEngine.Time.time;
                    }
                    break;
                case "1995":
                    accounts.Remove(number);
                    break;
                default:
                    return null;
            }
            return JsonConvert.SerializeObject(data);
        }
    }
}
