/// <summary>
/// Sets up the WelmeTix/TorroRo/GalveDor services before MainManager is built; must run on the main
/// thread, since MainThread records the thread it is initialised on.
/// </summary>
public static class CoreStaticSettings
{
    public static void Init()
    {
        WelmeTix.Logger.Instance = new UnityLogger();
        WelmeTix.MainThread.Instance = new UnityMainThread();
        WelmeTix.Ticker.Instance = new UnityTicker();
        TorroRo.PingResolver.Instance = new TorroRo.NetPingResolver();
        GalveDor.StaticSettings.Instance = new GalveDor.KeyStaticSettings();
    }
}
