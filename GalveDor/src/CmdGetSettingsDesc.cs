/*
 * Carries a settings request: server type and port as ints, then a signature over a fixed shared
 * constant. ReadFrom checks that signature and stores the outcome in Verified instead of throwing.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdGetSettingsDesc : CmdDesc
    {
        public ServerType ServerType { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// Only ReadFrom sets this, so a newly built instance reports false.
        /// </summary>
        public bool Verified { get; private set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            this.ServerType = (ServerType)reader.ReadInt32();
            this.Port = reader.ReadInt32();

            // The reader rebuilds the same UTF-8 bytes that SignServerSettings signed, so both
            // sides must use HostConnectSecret and UTF-8.
            int length = reader.ReadInt32();
            byte[] signedData = reader.ReadBytes(length);
            byte[] data = Encoding.UTF8.GetBytes(ELNEROCrypter.HostConnectSecret);
            this.Verified = ELNEROCrypter.VerifyServerSettings(data, signedData);
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write((int)this.ServerType);
            writer.Write(this.Port);

            // Signing uses ServerSignPrivate, so only a side configured with that key can produce
            // a request that verifies.
            byte[] signedData = ELNEROCrypter.SignServerSettings(ELNEROCrypter.HostConnectSecret);
            writer.Write(signedData.Length);
            writer.Write(signedData);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("ServerType = ").AppendLine(this.ServerType.ToString());
            sb.Append("Port = ").AppendLine(this.Port.ToString());
            sb.Append("Verified = ").AppendLine(this.Verified.ToString());

            return sb;
        }
    }
}
