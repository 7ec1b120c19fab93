/// <summary>
/// Clip indices into a SoundObject's clip list.
/// </summary>
public static class AudioSoundType
{
    public static class SoundEffects2DType
    {
        public static class Menu
        {
            public const int Screenshot = 0;
        }
    }
}
