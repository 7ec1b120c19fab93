/// <summary>
/// Engine-side Ticker: ticks once per frame on the main thread, driven by UnityMainThread's runner.
/// </summary>
public class UnityTicker : WelmeTix.Ticker
{
    public void Tick()
    {
        TickInternal();
    }
}
