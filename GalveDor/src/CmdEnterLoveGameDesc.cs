/*
 * Carries a love game entry request with a list of screen ids, encoded as an int count followed by
 * that many ints; for example, [1, 4, 2] takes sixteen bytes.
 */
namespace GalveDor
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdEnterLoveGameDesc : CmdDesc
    {
        /// <summary>
        /// The list starts with room for five entries and grows past that if needed.
        /// </summary>
        public List<int> RandomScreens { get; set; } = new List<int>(5);

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            // Screens are appended to the current contents; only Reset removes entries from a
            // previous message.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int screen = reader.ReadInt32();
                this.RandomScreens.Add(screen);
            }
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.RandomScreens.Count);
            foreach (int screen in this.RandomScreens)
            {
                writer.Write(screen);
            }
        }

        public override void Reset()
        {
            base.Reset();

            this.RandomScreens.Clear();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("PlayingScreens count = ").AppendLine(this.RandomScreens.Count.ToString());

            return sb;
        }
    }
}
