/*
 * Kind of log entry; CrashReporter prints its name as the entry header.
 */
namespace WelmeTix
{
	public enum LogType
	{
		Error,
		Warning
	}
}
