// Controller stand-in: a plain program standing in for the motion controllers that the three
// parts drive (devices that can't be had here). Its state is computed from what it is sent.
//   mono Controller.exe 001|002|003 [port]
// 001 and 002: TCP on 127.0.0.1:port (default 47100), where the FTDI driver stand-in
// (stubs/ftd2xx.c) relays the bytes of FT_Write and FT_Read. 003: UDP on 127.0.0.1:port
// (default 47200). Each line typed on standard input is a command for the controller; its answer
// is printed.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Controller
{
	// One controller: the link is served on its own thread, commands come from standard input.
	// Both take the controller's lock.
	internal interface IController
	{
		void Listen(int port);
		string Command(string[] words);
	}

	internal static class Program
	{
		// Set once the link's socket is bound: the start line is printed after it, so whoever
		// starts the stand-in can wait for that line.
		internal static readonly ManualResetEvent Bound = new ManualResetEvent(false);

		private static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: Controller.exe 001|002|003 [port]");
				return 2;
			}
			IController controller;
			int port;
			switch (args[0])
			{
				case "001": controller = new Usb001(); port = 47100; break;
				case "002": controller = new Usb002(); port = 47100; break;
				case "003": controller = new Eth003(); port = 47200; break;
				default: Console.Error.WriteLine("unknown part " + args[0]); return 2;
			}
			if (args.Length > 1)
			{
				port = int.Parse(args[1]);
			}
			Thread link = new Thread(() => controller.Listen(port)) { IsBackground = true };
			link.Start();
			Bound.WaitOne();
			Console.WriteLine("controller " + args[0] + " on port " + port);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
				{
					continue;
				}
				if (words[0] == "quit")
				{
					break;
				}
				lock (controller)
				{
					Console.WriteLine(controller.Command(words));
				}
			}
			return 0;
		}

		// Serves the USB parts' relayed byte stream: one FTDI link at a time, each handed to serve.
		internal static void ServeTcp(int port, Action<Stream> serve)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Bound.Set();
			while (true)
			{
				using (TcpClient client = listener.AcceptTcpClient())
				{
					client.NoDelay = true;
					try
					{
						serve(client.GetStream());
					}
					catch (IOException)
					{
					}
				}
			}
		}
	}
}
