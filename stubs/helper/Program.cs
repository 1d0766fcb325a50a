// Stand-in for the product's other programs: served under three names (cctvviewer.exe,
// registset.exe, cctvautologin.exe), it appends its name and arguments to the stand-ins' log.
using System;
using System.IO;

static class Program
{
    static void Main(string[] args)
    {
        string log = Environment.GetEnvironmentVariable("CCTV_STUB_LOG") ?? "/tmp/cctv-stubs.log";
        // Mono keeps a started path's Windows folder (a\b.exe) in the name; only the file name is logged.
        string name = Path.GetFileName(AppDomain.CurrentDomain.FriendlyName.Replace('\\', '/'));
        File.AppendAllText(log, name + (args.Length == 0 ? "" : " " + string.Join(" ", args)) + Environment.NewLine);
    }
}
