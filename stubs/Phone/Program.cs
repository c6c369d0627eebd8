// The phone's console: shows the app's page and takes typed actions.
using Device = Phone.Device;

var dataFolder = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "phone-data");
var device = Device.Start(dataFolder, Console.Out);
Console.WriteLine("Actions: tap N | type N text | pick N item | date N dd/MM/yyyy | back | open PageName | file [path] | network on|off | show | quit");
Console.Write(device.Show());
while (true)
{
    Console.Write("> ");
    var line = Console.ReadLine();
    if (line == null || line.Trim() == "quit") break;
    if (line.Trim() is "" or "show")
    {
        Console.Write(device.Show());
        continue;
    }
    var error = device.Do(line);
    if (error != null) Console.WriteLine("  ! " + error);
    Console.Write(device.Show());
}
