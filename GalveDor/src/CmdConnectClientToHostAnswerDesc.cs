/*
 * Carries whether a client may join a host, together with a DogSex value, sent as one byte and
 * then a four-byte int.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using WelmeTix;
    using TorroRo;

    public class CmdConnectClientToHostAnswerDesc : CmdDesc
    {
        public bool CanConnect { get; set; }

        public DogSex Sex { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            this.CanConnect = reader.ReadBoolean();
            // The enum travels as its int value and is cast back unchecked, so a number with no
            // named member stays as that raw value.
            this.Sex = (DogSex)reader.ReadInt32();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.CanConnect);
            writer.Write((int)this.Sex);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("CanConnect = ").AppendLine(this.CanConnect.ToString());
            sb.Append("Sex = ").AppendLine(this.Sex.ToString());

            return sb;
        }
    }
}
