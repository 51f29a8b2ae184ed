// Stand-in for the game's mission server, not the real one: POST /UploadManager.php saves the posted
// form file "file" into the folder named on start; every other request gets 404.
// Start: dotnet run --project stubs/MissionServer -- --urls http://127.0.0.1:PORT [--folder FOLDER]
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class MissionServer
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>The app, saving into the folder of the --folder option (default: Uploads), which it names on start.</summary>
    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        string folder = Path.GetFullPath(app.Configuration["folder"] ?? "Uploads");
        Directory.CreateDirectory(folder);
        System.Console.Error.WriteLine("Mission server stand-in: saving uploads in " + folder);
        app.MapPost("/UploadManager.php", async (HttpRequest request) =>
        {
            var file = request.HasFormContentType ? (await request.ReadFormAsync()).Files["file"] : null;
            if (file == null) return Results.BadRequest("no file");
            using (var target = File.Create(Path.Combine(folder, Path.GetFileName(file.FileName))))
                await file.CopyToAsync(target);
            return Results.Ok("saved " + file.FileName);
        });
        app.MapFallback(() => Results.NotFound());
        return app;
    }
}
