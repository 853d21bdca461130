/*
 * Stand-in for the vendor's licence server, which cannot be reached here. It listens on
 * 127.0.0.1 (port from the first argument, default 5080) and answers every activation request,
 * POST /activate with {"key": "..."}, with a refusal, always; it prints each key it refuses.
 * Point the app at it with CBT_LICENSE_SERVER=http://127.0.0.1:<port>.
 */
using System.Net;
using System.Text;
using System.Text.Json;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
using var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"LICENSE SERVER listening on http://127.0.0.1:{port}/");

while (true)
{
    var context = await listener.GetContextAsync();
    string key = "";
    try
    {
        using var body = await JsonDocument.ParseAsync(context.Request.InputStream);
        key = body.RootElement.GetProperty("key").GetString() ?? "";
    }
    catch (Exception)
    {
        // A body without a key is refused like any other.
    }
    Console.WriteLine($"REFUSED {key}");

    byte[] answer = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { valid = false, message = "Invalid or already used license." }));
    context.Response.StatusCode = 403;
    context.Response.ContentType = "application/json";
    await context.Response.OutputStream.WriteAsync(answer);
    context.Response.Close();
}
