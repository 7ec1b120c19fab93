/*
 * Ping command carrying LastPingValue, which follows the index byte as a 4-byte little-endian
 * Int32; ReadFrom and WriteTo must keep the same field order.
 */
using System;
using System.IO;
using System.Text;

using WelmeTix;

namespace TorroRo
{
	public class CmdPingDesc : CmdDesc
	{
		public Int32 LastPingValue { get; set; }
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			LastPingValue = reader.ReadInt32();
		}
		
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			writer.Write(LastPingValue);
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			sb.Append("LastPingValue = ").AppendLine(LastPingValue.ToString());
			return sb;
		}
	}
}
