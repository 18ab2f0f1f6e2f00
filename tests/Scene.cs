using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The scene, the input state and the scripts' singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The scene as the player builds it, driven frame by frame as the player does.</summary>
static class Scene
{
    public static generator Generator => generator.generatorInstance;
    public static interfaceManager Interface => interfaceManager.IMInstance;
    public static Camera Camera => Camera.main;

    /// <summary>Builds the scene and runs it past the start's renders and the long timeout, so
    /// that nothing renders by itself. The update check asks <paramref name="updateHost"/>: by
    /// default a closed port here.</summary>
    public static void Build(string updateHost = "http://127.0.0.1:1")
    {
        Environment.SetEnvironmentVariable(UnityWebRequest.HostSetting, updateHost);
        Player.BuildScene();
        Until(() => Time.time > 3.5f && Generator.currentTask.IsCompleted);
    }

    /// <summary>Typed commands, each followed by a frame, as the player runs them.</summary>
    public static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Player.Execute(command);
            Player.Frame();
        }
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Player.Frame();
    }

    /// <summary>Runs frames until the condition holds, at most 30 s of real time.</summary>
    public static void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 30, "timed out");
            Thread.Sleep(1);
            Player.Frame();
        }
    }

    public static void Rendered() => Until(() => Generator.currentTask.IsCompleted);

    public static T Get<T>(string name) => Player.Find(name).GetComponent<T>();

    public static string Text(string name) => Get<TMPro.TMP_InputField>(name)?.text ?? Get<TMPro.TextMeshProUGUI>(name).text;

    public static Color Pixel(float x, float y) => Generator.currentTex.GetPixel((int)x, (int)y);

    /// <summary>A new folder; its dotted name tests the extension rule too.</summary>
    public static string Folder()
    {
        var path = Path.Combine(Path.GetTempPath(), "fractal.test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>The path as the program joins it: backslashes after the root folder, which
    /// MONO_IOMAP maps back, so that the parent of a folder is found.</summary>
    public static string Windows(string path) => "/" + path.TrimStart('/').Replace('/', '\\');

    /// <summary>A one-file HTTP server on 127.0.0.1 that answers every request with the body.</summary>
    public static string Serve(string body)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task.Run(() =>
        {
            while (true)
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream);
                    while (reader.ReadLine() != "") { }
                    var bytes = Encoding.UTF8.GetBytes(body);
                    var head = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(bytes, 0, bytes.Length);
                }
        });
        return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>What the program prints while the action runs.</summary>
    public static string Output(Action action)
    {
        var before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(before); }
        return output.ToString();
    }
}
