// Replacement for the user-data HTTP server that src/Character.cs calls: records of name, level and exp by
// user id, kept while it runs, on 127.0.0.1. POST /user/add/{id} and POST /user/update/{id} take a JSON
// object of strings; GET /user/get/{id} answers the record as a flat JSON object of strings, 404 if unknown.
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UserServer;

public static class Server
{
    static readonly JsonSerializerOptions json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>Starts serving on 127.0.0.1 at that port; stop it with the listener.</summary>
    public static HttpListener Start(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var users = new ConcurrentDictionary<string, Dictionary<string, string>>();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                Answer(context, users);
            }
        });
        return listener;
    }

    static void Answer(HttpListenerContext context, ConcurrentDictionary<string, Dictionary<string, string>> users)
    {
        var request = context.Request;
        var path = request.Url.AbsolutePath.Trim('/').Split('/');
        int status = 404;
        string body = "";
        try
        {
            if (path.Length == 3 && path[0] == "user" && request.HttpMethod == "POST" && path[1] is "add" or "update")
            {
                using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                users[path[2]] = JsonSerializer.Deserialize<Dictionary<string, string>>(reader.ReadToEnd());
                (status, body) = (200, "ok");
            }
            else if (path.Length == 3 && path[0] == "user" && path[1] == "get" && users.TryGetValue(path[2], out var user))
            {
                (status, body) = (200, JsonSerializer.Serialize(user, json));
            }
        }
        catch (JsonException)
        {
            status = 400;
        }
        var bytes = Encoding.UTF8.GetBytes(body);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5000;
        Start(port);
        Console.WriteLine($"user server on http://127.0.0.1:{port}/user");
        Thread.Sleep(Timeout.Infinite);
    }
}
