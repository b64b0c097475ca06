// Stand-in for the device at the far end of ConfRadio's serial line, which these machines lack: a
// GNSS unit (PM500, PM800, PF500, PF800 or PFLite) with a radio on one of its ports, or, with
// "--unit None", a radio wired straight to the PC. It answers the wire format the program sends
// ($PASHS/$PASHQ sentences, the unit's radio relays, the radios' own commands) from state kept in
// memory for the process lifetime, so a second run reads back what the first one programmed.
//
//   mono Device.exe <serial-device-path> [--unit PM500|PM800|PF500|PF800|PFLite|None] [--radio PDL|ADL|XDL|MDL|MGL]
//
// The path is the device end of a pseudo-terminal pair (socat pty,raw,echo=0), opened as a plain
// file. Defaults: PM800, and a radio of the kind the first "$PASHS,RDP,TYP" names (MDL with no
// unit). Every chunk read and every answer written is logged to stderr.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace Device
{
	/// <summary>A radio: gets the bytes that reach it and answers through Program.RadioWrite.</summary>
	abstract class Radio
	{
		public string Model;
		public string Firmware;
		public virtual int Channel { get; set; }

		/// <summary>Bytes from the PC, straight or through the unit's DSY chain.</summary>
		public abstract void Receive(string data);
		/// <summary>The unit's RDP,CMD signal: command mode.</summary>
		public virtual void CommandMode() { }
		/// <summary>A relayed radio frame ($PASHS,RDP,CMD/MGC,...): the reply body, or null for NAK.</summary>
		public virtual string Relay(string[] fields) { return null; }
		/// <summary>The body of the RDP,CHT reply, or null for NAK.</summary>
		public virtual string ChannelTable(string port) { return null; }
		/// <summary>Received level in dBm.</summary>
		public virtual int Level() { return -120; }
		/// <summary>Called once a second.</summary>
		public virtual void Tick() { }

		/// <summary>The test signal sits on the centre frequency: the level falls 20 dB per MHz away from it.</summary>
		protected static int Rssi(double frequency, double centre)
		{
			return frequency <= 0 ? -120 : Math.Max(-120, -50 - (int)Math.Round(Math.Abs(frequency - centre) * 20));
		}

		public static Radio Create(string model)
		{
			switch (model)
			{
				case "MDL": return new Mdl();
				case "MGL": return new Mgl();
				case "PDL":
				case "ADL":
				case "XDL": return new Pdl(model);
				default: return null;
			}
		}
	}

	/// <summary>The GNSS unit: port settings, the DSY chain to the radio port and the RDP radio commands.</summary>
	class Unit
	{
		const string PcPort = "C";
		readonly string kind;
		readonly Dictionary<string, string[]> ports = new Dictionary<string, string[]>(); // mode, baud code, CTS
		readonly string[] par = new string[15];
		bool toRadio;
		string pending = "";

		public bool FromRadio;

		public Unit(string kind)
		{
			this.kind = kind;
		}

		string[] Port(string name)
		{
			if (!ports.ContainsKey(name)) ports[name] = new[] { "232", "6", "ON" };
			return ports[name];
		}

		public void Receive(string data)
		{
			pending += data;
			while (pending.Length > 0)
			{
				if (pending[0] != '$')
				{
					int dollar = pending.IndexOf('$');
					string part = dollar < 0 ? pending : pending.Substring(0, dollar);
					pending = pending.Substring(part.Length);
					if (toRadio && Program.Radio != null) Program.Radio.Receive(part);
					continue;
				}
				int end = pending.IndexOf('\n');
				if (end < 0) return;
				string line = pending.Substring(0, end + 1);
				pending = pending.Substring(end + 1);
				if (line.StartsWith("$PASH"))
				{
					string answer = null;
					try { answer = Answer(line.Trim().Split('*')[0].Split(',')); }
					catch (FormatException) { }
					Program.Write(Program.Sentence(answer ?? "PASHR,NAK"));
				}
				else if (toRadio && Program.Radio != null) Program.Radio.Receive(line);
			}
		}

		string Answer(string[] f)
		{
			if (f.Length < 2) return null;
			bool query = f[0] == "$PASHQ";
			string a2 = f.Length > 2 ? f[2] : null, a3 = f.Length > 3 ? f[3] : null, a4 = f.Length > 4 ? f[4] : null;
			Radio radio = Program.Radio;
			switch (f[1] + (query ? "?" : ""))
			{
				case "RID?":
					return kind == "PFLite" ? "PASHR,RID,PFL,S1.20"
						: string.Format("PASHR,RID,{0},{1},S510,H2,OPT,00123", kind.Substring(2), kind);
				case "PRT?":
					return string.Format("PASHR,PRT,{0},{1}", a2 ?? PcPort, Port(a2 ?? PcPort)[1]);
				case "MDP?":
					return a2 == null ? null : string.Format("PASHR,MDP,{0},RS{1}", a2, Port(a2)[0]);
				case "CTS?":
					return "PASHR,CTS," + Port(a2 ?? PcPort)[2];
				case "MEM?":
					return "PASHR,MEM,0";
				case "MDP":
				case "PRT":
				case "SPD":
				case "CTS":
					if (a3 == null) return null;
					Port(a2)[f[1] == "MDP" ? 0 : f[1] == "CTS" ? 2 : 1] = a3;
					return "PASHR,ACK";
				case "DSY":
					if (a2 == "OFF") toRadio = FromRadio = false;
					else if (a3 == null) return null;
					else
					{
						if (a2 == PcPort && a3 != PcPort) toRadio = true;
						if (a3 == PcPort && a2 != PcPort) FromRadio = true;
					}
					return "PASHR,ACK";
				case "INI":
					toRadio = FromRadio = false;
					return "PASHR,ACK";
				case "RDP":
				case "RDP?":
					break;
				default:
					return null;
			}

			// RDP: the radio port. TYP selects (detects) the radio; the others need one.
			if (a2 == "ON" || a2 == "OFF") return "PASHR,ACK";
			if (a2 == "TYP" && a4 == "NONE") return "PASHR,ACK";
			if (a2 == "TYP" && radio == null) radio = Program.Radio = Radio.Create(a4);
			if (radio == null) return null;
			switch (a2 + (query ? "?" : ""))
			{
				case "TYP":
					return a4 == radio.Model ? "PASHR,ACK" : null;
				case "PAR?":
					return string.Format("PASHR,RDP,PAR,{0},{1},{2},{3},{4}", a3, radio.Model, radio.Channel,
						string.Join(",", par, 6, 9), radio.Firmware);
				case "PAR":
					if (a4 != radio.Model) return null;
					for (int i = 6; i < f.Length && i < par.Length; i++) if (f[i] != "") par[i] = f[i];
					if (f.Length > 5 && f[5] != "") radio.Channel = int.Parse(f[5]);
					return "PASHR,ACK";
				case "CMD":
					if (f.Length > 5) return radio.Relay(f);
					if (a4 != radio.Model) return null;
					radio.CommandMode();
					return "PASHR,ACK";
				case "MGC":
					return radio.Relay(f);
				case "CHT?":
					return radio.ChannelTable(a3);
				case "LVL?":
					return string.Format("PASHR,RDP,LVL,{0},{1}", a3, radio.Level());
				default:
					return null;
			}
		}
	}

	static class Program
	{
		static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
		static readonly object sync = new object();
		static FileStream line;
		static Unit unit;

		public static Radio Radio;

		static int Main(string[] args)
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			string unitKind = "PM800", radioModel = null;
			for (int i = 1; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--unit") unitKind = args[i + 1];
				else if (args[i] == "--radio") radioModel = args[i + 1];
			}
			if (args.Length < 1 || Array.IndexOf(new[] { "PM500", "PM800", "PF500", "PF800", "PFLite", "None" }, unitKind) < 0
				|| (radioModel != null && Radio.Create(radioModel) == null))
			{
				Console.Error.WriteLine("usage: Device.exe <serial-device-path> [--unit PM500|PM800|PF500|PF800|PFLite|None] [--radio PDL|ADL|XDL|MDL|MGL]");
				return 2;
			}
			if (unitKind != "None") unit = new Unit(unitKind);
			if (radioModel == null && unit == null) radioModel = "MDL";
			if (radioModel != null) Radio = Radio.Create(radioModel);

			FileStream input = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
			line = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
			Console.Error.WriteLine("device: unit {0}, radio {1}, on {2}", unitKind, radioModel ?? "auto", args[0]);
			Timer timer = new Timer(delegate { Run(() => { if (Radio != null) Radio.Tick(); }); }, null, 1000, 1000);

			byte[] buffer = new byte[4096];
			int count;
			while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				string data = Latin1.GetString(buffer, 0, count);
				Log("PC> ", data);
				Run(() =>
				{
					if (unit != null) unit.Receive(data);
					else if (Radio != null) Radio.Receive(data);
				});
			}
			GC.KeepAlive(timer);
			return 0;
		}

		/// <summary>Runs one step under the lock; a request it cannot parse is logged, not fatal.</summary>
		static void Run(Action step)
		{
			lock (sync)
			{
				try { step(); }
				catch (Exception e) { Console.Error.WriteLine("device: " + e.Message); }
			}
		}

		/// <summary>Writes an answer in one write; radio output only passes when the PC can hear the radio.</summary>
		public static void Write(string text)
		{
			byte[] bytes = Latin1.GetBytes(text);
			line.Write(bytes, 0, bytes.Length);
			line.Flush();
			Log("PC< ", text);
		}

		public static void RadioWrite(string text)
		{
			if (unit == null || unit.FromRadio) Write(text);
		}

		/// <summary>"$" + body + "*" + the XOR of the body's characters in hex + CR LF.</summary>
		public static string Sentence(string body)
		{
			byte sum = 0;
			foreach (char c in body) sum ^= (byte)c;
			return "$" + body + "*" + sum.ToString("X2") + "\r\n";
		}

		static void Log(string direction, string text)
		{
			StringBuilder b = new StringBuilder(direction);
			foreach (char c in text) b.Append(c >= ' ' && c < 127 ? c.ToString() : string.Format("<{0:X2}>", (int)c));
			Console.Error.WriteLine(b);
		}
	}
}
