/*
 * Base for every command: WriteTo and ReadFrom give a subclass's wire fields after the index byte,
 * and Reset clears a pooled instance each time CommandsCacher hands it out.
 */
using System;
using System.IO;
using System.Text;

using WelmeTix;

namespace TorroRo
{
	public class CmdDesc
	{
		public Boolean DoesNotReturn { get; set; }
		
		public virtual void ReadFrom(BinaryReader reader)
		{
		}
		
		public virtual void WriteTo(BinaryWriter writer)
		{
		}
		
		public virtual void Reset()
		{
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			this.ToString(builder);
			return builder.ToString();
		}
		
		public virtual StringBuilder ToString(StringBuilder sb)
		{
			sb.Append(GetType()).AppendLine(": ");
			return sb;
		}
	}
}
