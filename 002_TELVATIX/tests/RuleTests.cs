using System;
using Xunit;

// The rules the jobs rest on.
public unsafe class RuleTests
{
	// Each board's KonvOut table names, for a port and pin, the output whose bit OutCheck copies
	// into the host's record for that pin (SetOut on board 10, SetOutN on boards 4 and 6).
	[Theory]
	[InlineData(10)]
	[InlineData(4)]
	[InlineData(6)]
	public void KonvOutTableMatchesOutCheckBits(int board)
	{
		Plug.Reset();
		Module1.MBNUM = board;
		Func<int, int, int> konv = board == 10 ? Module1.LPTKonvOut : board == 4 ? (Func<int, int, int>)Module1.MK44KonvOut : Module1.ISOBOBKonvOut;
		byte* record = Plug.E + 165440 + 7 * 5;
		for (int port = 1; port <= 5; port++)
		{
			for (int pin = 1; pin <= 33; pin++)
			{
				int n = konv(pin, port);
				record[0] = 1;
				record[1] = (byte)pin;
				record[2] = (byte)port;
				record[3] = (byte)(board == 10 ? 1 : 0);
				foreach (bool set in new[] { true, false })
				{
					int[] words = new int[3];
					for (int w = 0; w < 3; w++)
						words[w] = set ? 0 : 65535;
					if (n > 0)
						words[(n - 1) / 16] ^= 1 << ((n - 1) % 16);
					Module1.OutS1 = words[0];
					Module1.OutS2 = words[1];
					Module1.OutS3 = words[2];
					record[4] = 2;
					Module1.OutCheck();
					Assert.True((n == 0 ? 2 : set ? 1 : 0) == record[4], "port " + port + " pin " + pin + " output " + n);
				}
			}
		}
	}
}
