/*
 * Carries the preference ids returned for a love game, encoded as an int count followed by that
 * many ints; for example, [3, 7] becomes 2, 3, 7, which is twelve bytes.
 */
namespace GalveDor
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdChooseLovePreferencesAnswerDesc : CmdDesc
    {
        public List<int> OtherPreferences { get; set; } = new List<int>();

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            // Values are added to the list as it already stands; only Reset empties it between
            // uses.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int preference = reader.ReadInt32();
                this.OtherPreferences.Add(preference);
            }
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.OtherPreferences.Count);
            foreach (int preference in this.OtherPreferences)
            {
                writer.Write(preference);
            }
        }

        /// <summary>
        /// Clearing keeps the same list object, so any reference taken earlier also sees it empty.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            this.OtherPreferences.Clear();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("OtherPreferences count = ").AppendLine(this.OtherPreferences.Count.ToString());

            return sb;
        }
    }
}
