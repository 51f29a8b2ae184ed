/*
 * These tests run the Server component inside the engine and check what it prints to the console
 * and which files it leaves behind. The static constructor sets http_proxy to a loopback port
 * before any test runs. Each test instance points Application.dataPath at a new temp folder with a
 * Missions subfolder and captures Console output; Dispose restores both. One test hosts
 * MissionServer on that port, and the other leaves the port without a listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Job 28: Server uploads a mission file; http_proxy points its fixed host name at the stand-in server here.</summary>
public class UploadTests : EngineTest, IDisposable
{
    /// <summary>
    /// The port is static, so every test in the class shares it, and the static constructor reads
    /// it.
    /// </summary>
    private static readonly int Port = FreePort();
    private readonly string folder = Directory.CreateTempSubdirectory("upload").FullName;
    private readonly string dataPath = Application.dataPath;
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter stdout = Console.Out;

    static UploadTests() => Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);

    public UploadTests()
    {
        Directory.CreateDirectory(Path.Combine(folder, "Missions"));
        Application.dataPath = folder;
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(stdout);
        Application.dataPath = dataPath;
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Starts the script on its own object and runs frames until it prints its last line.</summary>
    private string Upload()
    {
        new GameObject("Uploader").AddComponent<Server>();
        // Three lines, each ending in a newline, split into four pieces: "a\nb\nc\n" gives a, b, c
        // and an empty string. The loop also stops after 1000 frames, which takes at least ten
        // seconds of sleeping.
        for (int i = 0; i < 1000 && output.ToString().Split('\n').Length < 4; i++)
        {
            Engine.Step(1 / 60f);
            Thread.Sleep(10);
        }
        return output.ToString();
    }

    [Fact]
    public void TheMissionFileArrivesAtTheServer()
    {
        var uploads = Path.Combine(folder, "received");
        var server = MissionServer.Build(new[] { "--folder", uploads, "--urls", "http://127.0.0.1:" + Port, "--Logging:LogLevel:Default=None" });
        server.StartAsync().Wait();
        try
        {
            Assert.Equal("hello\nGood\nFinished Uploading Screenshot\n", Upload());
            // The server stores the upload under the same name as the file in Missions.
            Assert.Equal("Red Team\n", File.ReadAllText(Path.Combine(uploads, "server.txt")));
            Assert.Equal("Red Team\n", File.ReadAllText(Path.Combine(folder, "Missions", "server.txt")));
        }
        finally { server.StopAsync().Wait(); }
    }

    [Fact]
    public void AnUnreachableServerPrintsTheError()
    {
        var printed = Upload().Split('\n');
        Assert.Equal(new[] { "hello", "Good" }, printed[..2]);
        // The third line holds whatever error text the script prints; the test only checks that it
        // is not empty.
        Assert.NotEqual("Finished Uploading Screenshot", printed[2]);
        Assert.NotEmpty(printed[2]);
    }
}
