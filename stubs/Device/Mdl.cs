// Stand-in for an MDL radio (one model standing for both the receiver and the transmitter, so its
// version line names both): AT commands in command mode, entered by "+++" or the unit's RDP,CMD,
// left by "ATO"; an error is answered "E". In data mode it reports its received level once a
// second as "S230=-080".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Device
{
	class Mdl : Radio
	{
		// 200 is the channel table, 230 the received level; the others are stored as sent.
		readonly Dictionary<int, string> registers = new Dictionary<int, string>
		{
			{ 201, "0" }, { 231, "1" }, { 233, "NOCALL" }, { 234, "0" }, { 235, "10240001234" },
			{ 236, "00000000" }, { 237, "" }, { 249, "0" }, { 250, "444.0000" }, { 251, "0" },
			{ 252, "1" }, { 253, "090" }, { 254, "2" }, { 255, "1" }
		};
		readonly double[] table = Enumerable.Range(0, 16).Select(i => 443.0 + 0.125 * i).ToArray();
		bool command;
		int tableEntry = -1;
		string pending = "";

		public Mdl()
		{
			Model = "MDL";
			Firmware = "V01.10";
		}

		public override int Channel
		{
			get { return int.Parse(registers[201]); }
			set { registers[201] = value.ToString(); }
		}

		public override void CommandMode()
		{
			command = true;
		}

		public override int Level()
		{
			return Rssi(Channel >= 0 && Channel < 16 ? table[Channel] : 0, double.Parse(registers[250]));
		}

		public override void Tick()
		{
			if (!command) Program.RadioWrite("S230=" + Level().ToString("000") + "\r\n");
		}

		public override void Receive(string data)
		{
			if (data.Contains("+++"))
			{
				command = true;
				pending = "";
				Program.RadioWrite("OK\r\n");
				return;
			}
			if (!command) return;
			pending += data;
			int end;
			while ((end = pending.IndexOfAny(new[] { '\r', '\n' })) >= 0)
			{
				string line = pending.Substring(0, end);
				pending = pending.Substring(end + 1);
				if (line.Length > 0) Program.RadioWrite(Answer(line));
			}
		}

		string Answer(string line)
		{
			double value;
			if (tableEntry > 0)
			{
				if (!double.TryParse(line, out value)) return "E";
				table[tableEntry++] = value;
				if (tableEntry < table.Length) return "? ";
				tableEntry = -1;
				return "OK\r\n";
			}
			if (!line.StartsWith("AT", StringComparison.OrdinalIgnoreCase)) return "E";
			string at = line.Substring(2).ToUpperInvariant();
			if (at == "O")
			{
				command = false;
				return "OK\r\n";
			}
			if (at == "&W") return "OK\r\n";
			if (at == "/V") return "MDL Rx/Tx " + Firmware + "\r\n";

			Match m = Regex.Match(line.Substring(2), @"^[Ss](\d+)(\?|=(.*))$");
			if (!m.Success) return "E";
			int register = int.Parse(m.Groups[1].Value);
			if (m.Groups[2].Value == "?")
			{
				if (register == 200) return "S200=" + string.Join(" ", table.Select(f => f.ToString("000.0000"))) + "\r\n";
				if (register == 230) return "S230=" + Level().ToString("000") + "\r\n";
				if (!registers.ContainsKey(register)) return "E";
				return string.Format("S{0}={1}\r\n", register, registers[register]);
			}
			string text = m.Groups[3].Value;
			if (register == 200)
			{
				if (!double.TryParse(text, out value)) return "E";
				table[0] = value;
				tableEntry = 1;
				return "? ";
			}
			if (!registers.ContainsKey(register)) return "E";
			registers[register] = text;
			return "OK\r\n";
		}
	}
}
