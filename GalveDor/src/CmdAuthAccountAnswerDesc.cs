/*
 * Carries the reply to an account login: a player id, a 64-bit auth token and the host endpoint.
 * They are serialized after the base command fields in the order id, token, address length,
 * address bytes, port, and ReadFrom and WriteTo must mirror that order exactly.
 */
namespace GalveDor
{
    using System.IO;
    using System.Net;
    using System.Text;
    using TorroRo;

    public class CmdAuthAccountAnswerDesc : CmdDesc
    {
        /// <summary>
        /// A player id of zero means the login produced no player.
        /// </summary>
        public bool IsLoggined => this.PlayerId != 0;

        public int PlayerId { get; set; }

        public long AuthToken { get; set; }

        /// <summary>
        /// IPAddress.None yields a four-byte address, so WriteTo can still serialize a reply that
        /// has no host assigned.
        /// </summary>
        public IPAddress HostAddress { get; set; } = IPAddress.None;

        public int HostPort { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            this.PlayerId = reader.ReadInt32();
            this.AuthToken = reader.ReadInt64();
            
            // The address is length-prefixed because IPv4 gives 4 bytes and IPv6 gives 16, and the
            // IPAddress constructor throws on any other length.
            int size = reader.ReadInt32();
            byte[] ipBuff = reader.ReadBytes(size);
            this.HostAddress = new IPAddress(ipBuff);

            this.HostPort = reader.ReadInt32();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.PlayerId);
            writer.Write(this.AuthToken);
            
            byte[] ipBuff = this.HostAddress.GetAddressBytes();
            writer.Write(ipBuff.Length);
            writer.Write(ipBuff);

            writer.Write(this.HostPort);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("PlayerIndex = ").AppendLine(this.PlayerId.ToString());
            sb.Append("AuthToken = ").AppendLine(this.AuthToken.ToString());
            sb.Append("HostAddress = ").AppendLine(this.HostAddress.ToString());
            sb.Append("HostPort = ").AppendLine(this.HostPort.ToString());

            return sb;
        }
    }
}
