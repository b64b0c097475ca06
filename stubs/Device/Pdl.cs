// Stand-in for a radio of the PDL family (PDL, ADL or XDL): frames 01 <cmd> <data> <cs> (cs =
// complement of the low byte of the sum of the bytes after 01), answered 01 <cmd | 80> <data> <cs>.
// Behind the unit they travel in field 7 of "$PASHS,RDP,CMD,<port>,<model>,<reply cmd>,<reply
// count>,..." and come back as "$PASHR,RDP,CMD,...,<reply cmd>,<reply count>,01..."; wired to the
// PC they are raw bytes after "+++". A Set stores its data and answers 00; a Get answers what is
// stored.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Device
{
	class Pdl : Radio
	{
		// Set command (70xx for the 70 sub-commands) -> the Get command that reads it back.
		static readonly Dictionary<int, int> setToGet = new Dictionary<int, int>
		{
			{ 0x01, 0x01 }, { 0x03, 0x04 }, { 0x05, 0x06 }, { 0x07, 0x08 }, { 0x09, 0x0A }, { 0x0B, 0x0C },
			{ 0x29, 0x2A }, { 0x2B, 0x2C }, { 0x3E, 0x3F }, { 0x40, 0x41 }, { 0x44, 0x44 }, { 0x54, 0x55 },
			{ 0x71, 0x72 }, { 0x7002, 0x7003 }, { 0x7004, 0x36 }, { 0x700D, 0x700E }, { 0x7021, 0x7022 }
		};
		// Gets whose answer starts with a status byte (00 valid).
		static readonly int[] withStatus = { 0x3F, 0x41 };
		const double TestSignal = 444.0;

		readonly Dictionary<int, byte[]> stored;
		readonly Dictionary<int, uint>[] tables = { new Dictionary<int, uint>(), new Dictionary<int, uint>() }; // TX (37/38), RX (39/3A)
		bool command;
		List<byte> pending = new List<byte>();

		public Pdl(string model)
		{
			Model = model;
			bool pdl = model == "PDL";
			byte[] version = pdl ? new byte[] { 2, 3 } : new byte[] { 0, 3, 0, model == "ADL" ? (byte)5 : (byte)8, 0, 21 };
			Firmware = pdl ? string.Format("V{0:d2}.{1:d2}", version[0], version[1])
				: string.Format("V{0:d2}.{1:d2} ({2})", version[1], version[3], version[5]);
			stored = new Dictionary<int, byte[]>
			{
				{ 0x01, new byte[] { 5 } }, { 0x04, new byte[] { pdl ? (byte)0 : (byte)1 } }, { 0x06, new byte[] { 3 } },
				{ 0x08, new byte[] { 0 } }, { 0x0A, new byte[] { 0 } }, { 0x0C, new byte[] { 0 } }, { 0x2A, new byte[] { 2 } },
				{ 0x2C, new byte[] { 1 } }, { 0x33, version }, { 0x35, new byte[] { pdl ? (byte)3 : (byte)1 } },
				{ 0x36, new byte[] { 0 } }, { 0x3F, new byte[10] }, { 0x41, Enumerable.Repeat((byte)' ', 15).ToArray() },
				{ 0x44, new byte[] { 0 } }, { 0x55, new byte[] { 1 } }, { 0x72, new byte[] { 2 } }, { 0x7003, new byte[] { 3 } },
				{ 0x700E, new byte[] { 4, 5, 6, 7, 1 } }, { 0x7022, new byte[] { 1 } }
			};
			for (int channel = pdl ? 0 : 1; channel <= (pdl ? 15 : 32); channel++)
				tables[0][channel] = tables[1][channel] = (uint)(443000000 + 125000 * channel);
		}

		public override int Channel
		{
			get { return stored[0x04][0]; }
			set { stored[0x04] = new[] { (byte)value }; }
		}

		public override void CommandMode()
		{
			command = true;
		}

		public override int Level()
		{
			uint hz;
			return Rssi(tables[1].TryGetValue(Channel, out hz) ? hz / 1000000.0 : 0, TestSignal);
		}

		/// <summary>Straight from the PC: "+++" gives command mode, then each write is one frame.</summary>
		public override void Receive(string data)
		{
			int escape = data.LastIndexOf("+++");
			if (escape >= 0)
			{
				command = true;
				pending.Clear();
				data = data.Substring(escape + 3);
			}
			pending.AddRange(data.Select(c => (byte)c));
			if (pending.Count == 0) return;
			if (pending[0] != 0x01)
			{
				pending.Clear();
				return;
			}
			byte[] frame = Unframe(pending.ToArray());
			if (frame == null) return;
			pending.Clear();
			byte[] reply = command ? Answer(frame) : null;
			if (reply != null) Program.RadioWrite(new string(Frame(reply).Select(b => (char)b).ToArray()));
		}

		/// <summary>Through the unit: "$PASHS,RDP,CMD,port,model,reply,count,01..." .</summary>
		public override string Relay(string[] fields)
		{
			if (!command || fields.Length < 8 || fields[4] != Model || fields[7].Length % 2 != 0) return null;
			byte[] bytes = Enumerable.Range(0, fields[7].Length / 2).Select(i => Convert.ToByte(fields[7].Substring(2 * i, 2), 16)).ToArray();
			byte[] frame = Unframe(bytes);
			byte[] reply = frame == null ? null : Answer(frame);
			if (reply == null) return null;
			return string.Format("PASHR,RDP,CMD,{0},{1},{2:X2},{3:X2},", fields[3], Model, reply[0], reply.Length + 2)
				+ string.Concat(Frame(reply).Select(b => b.ToString("X2")));
		}

		/// <summary>The command and its data of a well-formed frame, or null.</summary>
		static byte[] Unframe(byte[] bytes)
		{
			if (bytes.Length < 3 || bytes[0] != 0x01) return null;
			byte[] frame = bytes.Skip(1).Take(bytes.Length - 2).ToArray();
			return (byte)~frame.Sum(b => b) == bytes[bytes.Length - 1] ? frame : null;
		}

		static byte[] Frame(byte[] reply)
		{
			return new byte[] { 0x01 }.Concat(reply).Concat(new[] { (byte)~reply.Sum(b => b) }).ToArray();
		}

		/// <summary>The answer (reply command and data) to a command and its data, or null.</summary>
		byte[] Answer(byte[] frame)
		{
			int key = frame[0] == 0x70 && frame.Length > 1 ? 0x7000 | frame[1] : frame[0];
			byte[] data = frame.Skip(key > 0xFF ? 2 : 1).ToArray();
			byte reply = (byte)(frame[0] | 0x80);
			byte[] ok = { reply, 0x00 };
			uint hz;
			switch (key)
			{
				case 0x1D:
					command = false;
					return ok;
				case 0x1E:
					return ok;
				case 0x37:
				case 0x39:
					if (data.Length != 5) return null;
					tables[key == 0x37 ? 0 : 1][data[0]] = (uint)(data[1] << 24 | data[2] << 16 | data[3] << 8 | data[4]);
					return ok;
				case 0x38:
				case 0x3A:
					if (data.Length != 1) return null;
					tables[key == 0x38 ? 0 : 1].TryGetValue(data[0], out hz);
					return new[] { reply, (byte)0, (byte)(hz >> 24), (byte)(hz >> 16), (byte)(hz >> 8), (byte)hz };
				case 0x7001:
					if (data.Length != 1) return null;
					tables[0].Remove(data[0]);
					tables[1].Remove(data[0]);
					return ok;
			}
			if (setToGet.ContainsKey(key))
			{
				if (data.Length == 0) return null;
				stored[setToGet[key]] = data;
				return ok;
			}
			if (!stored.ContainsKey(key) || data.Length != 0) return null;
			return new[] { reply }.Concat(withStatus.Contains(key) ? new byte[] { 0 } : new byte[0]).Concat(stored[key]).ToArray();
		}
	}
}
