using System;
using System.IO;
using System.Reflection;

// Test helpers: Module1's state set back and the profile file; the blocks, the error string, the
// message boxes and the controller stand-in are in StandIns.cs.
public abstract unsafe partial class Plug
{
	// Module1's state back to zero, the link closed, the blocks zeroed and handed to Module1.
	internal static void Reset()
	{
		Module1.UpdateTimer?.Stop();
		if (Module1.USBconnect)
		{
			Module1.FT_Close(Module1.ftHandle);
		}
		foreach (FieldInfo field in typeof(Module1).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
		{
			if (!field.IsLiteral && (field.FieldType == typeof(bool) || field.FieldType == typeof(int)))
			{
				field.SetValue(null, Activator.CreateInstance(field.FieldType));
			}
		}
		ZeroBlocks();
		Module1.Engine = (void*)Engine;
		Module1.MainPlanner = (void*)Planner;
		Module1.ProfileName = null;
	}

	internal static string Profile(string entries)
	{
		string path = Path.GetTempFileName();
		File.WriteAllText(path, "<profile><UC100>" + entries + "</UC100></profile>");
		return path;
	}
}
