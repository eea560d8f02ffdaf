// Stand-in for the iPhone speaker plugin: routes the game's audio to the device's loudspeaker.
// There is no device audio here, so it keeps the routing it was asked for.
public static class iPhoneSpeaker
{
    static bool s_ForcedToSpeaker;

    public static void ForceToSpeaker()
    {
        s_ForcedToSpeaker = true;
    }
}
