using System.Diagnostics;
using Xunit;

namespace Scout.Studio.Mobile.Tests;

internal sealed class Device : IDisposable
{
    /// <summary>
    /// Started on first use of Device and shared by every instance for the rest of the test run.
    /// </summary>
    private static readonly string PortalOrigin = StartPortal();
    private readonly List<string> _lines = [];
    private readonly Process _process;

    public Device()
    {
        _process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Device.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            Environment = { ["WEBVIEW_ORIGIN"] = PortalOrigin },
        })!;
        _process.OutputDataReceived += (_, e) => { lock (_lines) _lines.Add(e.Data ?? ""); };
        _process.BeginOutputReadLine();
        // The constructor returns only after the signed-out page has loaded, so each test starts
        // from the same state.
        WaitFor("portal: signed-out page loaded");
    }

    public string[] Lines { get { lock (_lines) return [.. _lines]; } }

    public void Send(string line) => _process.StandardInput.WriteLine(line);

    public int Count(string text) => Lines.Count(line => line.Contains(text));

    public string WaitFor(string text, int count = 1)
    {
        for (var waited = Stopwatch.StartNew(); waited.Elapsed < TimeSpan.FromSeconds(30); Thread.Sleep(100))
        {
            if (Count(text) >= count)
            {
                return Lines.Last(line => line.Contains(text));
            }
        }

        throw new Xunit.Sdk.XunitException($"No '{text}' x{count} in:\n{string.Join("\n", Lines)}");
    }

    public void Dispose() => _process.Kill();

    private static string StartPortal()
    {
        var portal = Process.Start(new ProcessStartInfo("python3", "-u -m http.server 0 --bind 127.0.0.1 --directory stubs/portal")
        {
            WorkingDirectory = Path.Combine(AppContext.BaseDirectory, "../../../.."),
            RedirectStandardOutput = true,
        })!;
        AppDomain.CurrentDomain.ProcessExit += (_, _) => portal.Kill();
        // "Serving HTTP on 127.0.0.1 port N (http://127.0.0.1:N/) ..." once it listens.
        return portal.StandardOutput.ReadLine()!.Split(' ')[6].Trim('(', ')', '/');
    }
}
