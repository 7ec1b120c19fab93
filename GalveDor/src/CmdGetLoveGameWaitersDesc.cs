/*
 * Carries a request for love game waiters filtered by DogSex, which is sent as a four-byte int.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using WelmeTix;
    using TorroRo;

    public class CmdGetLoveGameWaitersDesc : CmdDesc
    {
        public DogSex Sex { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            // The cast does not check the value, so an unnamed number passes through unchanged.
            this.Sex = (DogSex)reader.ReadInt32();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write((int)this.Sex);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("Sex = ").AppendLine(this.Sex.ToString());

            return sb;
        }
    }
}
