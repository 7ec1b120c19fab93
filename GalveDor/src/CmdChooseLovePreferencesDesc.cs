/*
 * Carries a player's chosen preference ids as an int count followed by that many ints; for
 * example, an empty list writes only the four-byte count 0.
 */
namespace GalveDor
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdChooseLovePreferencesDesc : CmdDesc
    {
        public List<int> Preferences { get; set; } = new List<int>();

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            // Values are appended to the existing list; only Reset empties it between uses.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int preference = reader.ReadInt32();
                this.Preferences.Add(preference);
            }
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.Preferences.Count);
            foreach (int preference in this.Preferences)
            {
                writer.Write(preference);
            }
        }

        /// <summary>
        /// Clearing keeps the same list instance, so the default initializer's object is reused.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            this.Preferences.Clear();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("Preferences count = ").AppendLine(this.Preferences.Count.ToString());

            return sb;
        }
    }
}
