// Stand-in for the operating system's power status call: reads the machine's power supply state
// (Linux: /sys/class/power_supply). With no battery, or no such folder, the machine is on mains.
using System.IO;
using System.Linq;

public static class SystemPower
{
	public static string PowerSupplyFolder = "/sys/class/power_supply";

	public static bool ACPowerPluggedIn()
	{
		if (!Directory.Exists(PowerSupplyFolder)) return true;
		string[] supplies = Directory.GetDirectories(PowerSupplyFolder);
		string[] mains = supplies.Where(d => Read(d, "type") == "Mains").ToArray();
		if (mains.Length > 0) return mains.Any(d => Read(d, "online") == "1");
		return !supplies.Any(d => Read(d, "type") == "Battery" && Read(d, "status") == "Discharging");
	}

	static string Read(string folder, string file)
	{
		string path = Path.Combine(folder, file);
		return File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
	}
}
