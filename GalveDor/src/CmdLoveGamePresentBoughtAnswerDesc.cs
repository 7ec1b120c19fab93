/*
 * Carries the reply to a love game present purchase with no payload; each override only calls
 * CmdDesc.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdLoveGamePresentBoughtAnswerDesc : CmdDesc
    {
        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            return base.ToString(sb);
        }
    }
}
