namespace SPSound
{
    /// <summary>
    /// Kinds of sound, each with its own volume and mute setting. The order is that of the default
    /// volumes in GkAudioBase, and MAX_NUM sizes its per-type arrays.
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
