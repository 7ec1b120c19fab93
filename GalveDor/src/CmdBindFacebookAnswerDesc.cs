/*
 * Carries the reply to a Facebook binding request as two flags, each one byte on the wire, read in
 * the order they are written.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdBindFacebookAnswerDesc : CmdDesc
    {
        public bool IsBusy { get; set; }

        public bool IsSuccess { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            // The order must stay IsBusy then IsSuccess on both sides, or each side would read the
            // other flag's meaning.
            this.IsBusy = reader.ReadBoolean();
            this.IsSuccess = reader.ReadBoolean();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.IsBusy);
            writer.Write(this.IsSuccess);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("IsBusy = ").AppendLine(this.IsBusy.ToString());
            sb.Append("IsSuccess = ").AppendLine(this.IsSuccess.ToString());

            return sb;
        }
    }
}
