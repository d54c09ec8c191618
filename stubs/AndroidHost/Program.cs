// The device program: starts the Tether app on the Android stand-in and runs device commands read from stdin.
using System;
using System.IO;
using System.Reflection;
using AndroidStub;

static class Program
{
    const string Usage = "usage: AndroidHost [--data DIR] [--facebook id,email,name,gender,birthday] [--app PATH-TO-APP.dll]";

    static int Main(string[] args)
    {
        string data = "device-data", app = null;
        for (int i = 0; i < args.Length; i++)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--data" when value != null: data = value; i++; break;
                case "--app" when value != null: app = value; i++; break;
                case "--facebook" when value != null:
                    var account = value.Split(',');
                    if (account.Length != 5) { Console.Error.WriteLine(Usage); return 2; }
                    Device.FacebookAccount = account;
                    i++;
                    break;
                default: Console.Error.WriteLine(Usage); return 2;
            }
        }

        // SpecialFolder.Personal / MyDocuments must resolve inside the data folder before the app reads them.
        string personal = Path.Combine(Path.GetFullPath(data), "personal");
        Directory.CreateDirectory(personal);
        Environment.SetEnvironmentVariable("HOME", personal);
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", personal);

        var assembly = app != null ? Assembly.LoadFrom(Path.GetFullPath(app)) : Assembly.Load("Tether");
        Device.Start(assembly, data);
        Console.WriteLine(Device.Run("screen"));

        bool echo = Console.IsInputRedirected;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (echo) Console.WriteLine("> " + line);
            if (line == "quit") break;
            string output = Device.Run(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
        Device.Stop();
        return 0;
    }
}
