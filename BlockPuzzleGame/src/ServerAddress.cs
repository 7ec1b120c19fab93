using System;

/// <summary>
/// The servers' address. The GAME_SERVER_ADDRESS setting ("host" or "host:httpPort"), read once at
/// start, replaces the address the code names, so that a run can point the game at another machine.
/// </summary>
public static class ServerAddress
{
    private static readonly string s_setting = Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS");

    /// <summary>
    /// host[:port] for the HTTP calls.
    /// </summary>
    public static string Web(string codeAddress)
    {
        return string.IsNullOrEmpty(s_setting) ? codeAddress : s_setting;
    }

    /// <summary>
    /// The host alone, for the TCP connections.
    /// </summary>
    public static string Host(string codeAddress)
    {
        return Web(codeAddress).Split(':')[0];
    }
}
