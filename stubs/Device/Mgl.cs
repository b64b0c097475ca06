// Stand-in for an MGL transmitter behind the unit's MGC relay: frames "01" + hex bytes + a checksum
// byte (the complement of the low byte of their sum), command 0x37 = channel, frequency in Hz
// (big-endian), answered 0xB7 + status; the unit reports its table with RDP,CHT and sets its
// channel with RDP,PAR.
using System.Linq;

namespace Device
{
	class Mgl : Radio
	{
		readonly double[] table = Enumerable.Range(0, 16).Select(i => 443.0 + 0.125 * i).ToArray();

		public Mgl()
		{
			Model = "MGL";
			Firmware = "V2.04";
		}

		public override void Receive(string data)
		{
			// Through the DSY chain it only gets "$PDAS,TDMODE,1", which needs no answer.
		}

		public override string Relay(string[] fields)
		{
			string hex = fields.Length > 7 ? fields[7] : "";
			if (!hex.StartsWith("01") || hex.Length % 2 != 0 || hex.Length < 6) return null;
			byte[] bytes = Enumerable.Range(1, hex.Length / 2 - 1).Select(i => System.Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
			if ((byte)~bytes.Take(bytes.Length - 1).Sum(b => b) != bytes[bytes.Length - 1]) return null;
			if (bytes[0] != 0x37 || bytes.Length != 7 || bytes[1] >= table.Length) return null;
			table[bytes[1]] = ((bytes[2] << 24) | (bytes[3] << 16) | (bytes[4] << 8) | bytes[5]) / 1000000.0;
			return "PASHR,RDP,MGC,,MGL,,,01" + Frame(0xB7, 0x00);
		}

		static string Frame(params byte[] bytes)
		{
			return string.Concat(bytes.Select(b => b.ToString("x2"))) + ((byte)~bytes.Sum(b => b)).ToString("x2");
		}

		public override string ChannelTable(string port)
		{
			return string.Format("PASHR,RDP,CHT,{0},{1},", port, table.Length)
				+ string.Join(",", table.Select((f, i) => string.Format("{0},{1:0.0000},{1:0.0000}", i, f)));
		}
	}
}
