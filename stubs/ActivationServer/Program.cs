// Stand-in for the card-key activation server, which can't be had: answers NetWorkManager in the
// Root/Data shape it parses. A licence server: activate and checkStatus always refuse, and no key is
// ever made. checkVersion compares the posted code with the LatestVersion setting; logReport stores
// the uploaded file in UploadDir (default: uploads/ in its folder).
// Start: dotnet run --project stubs/ActivationServer -- --urls http://127.0.0.1:5080 --LatestVersion=1001
using System.Text.Json;

namespace ActivationServer;

public static class Program
{
    public static void Main(string[] args) => Create(args).Run();

    static object Reply(int code, string message, object data = null) => new { code = 200, message = "ok", data = data ?? new { code, message } };

    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var config = app.Configuration;

        app.MapPost("/api/card-key/activate", () => Reply(401, "卡密无效"));
        app.MapPost("/api/card-key/checkStatus", () => Reply(401, "未激活"));

        app.MapPost("/api/card-key/checkVersion", async (HttpRequest request) =>
        {
            using var body = await JsonDocument.ParseAsync(request.Body);
            int posted = int.TryParse(body.RootElement.TryGetProperty("code", out var c) ? c.GetString() : null, out var p) ? p : 0;
            int latest = config.GetValue("LatestVersion", 1000);
            if (latest <= posted) return Results.Ok(Reply(100, "已是最新版本"));
            return Results.Ok(Reply(0, "", new
            {
                resultCode = 101,
                code = latest,
                message = $"发现新版本 {latest}",
                url = config.GetValue("UpdateUrl", "http://127.0.0.1:5080/download"),
                forceUpdate = config.GetValue("ForceUpdate", 0),
            }));
        });

        app.MapPost("/api/card-key/logReport", async (HttpRequest request) =>
        {
            var file = request.HasFormContentType ? (await request.ReadFormAsync()).Files["file"] : null;
            if (file == null) return Results.BadRequest(Reply(400, "没有文件"));
            string dir = config.GetValue("UploadDir", Path.Combine(app.Environment.ContentRootPath, "uploads"));
            Directory.CreateDirectory(dir);
            await using (var stream = File.Create(Path.Combine(dir, Path.GetFileName(file.FileName))))
                await file.CopyToAsync(stream);
            return Results.Ok(Reply(100, "上传成功"));
        });
        return app;
    }
}
