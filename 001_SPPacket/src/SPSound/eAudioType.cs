namespace SPSound
{
    /// <summary>
    /// Kind of a sound. GkAudioBase indexes its per-type volume and mute arrays by this value, so
    /// the order here must match its default volume list; MAX_NUM is the count.
    /// </summary>
    public enum eAudioType
    {
        SFX = 0,
        BGM,
        AMBIENT,
        ENVIRONMENT,
        UI,
        VOICE,
        SYSTEM,

        MAX_NUM,
    }
}
