/*
 * Ids of the sound banks; AudioBank parses its bank name into this enum. NONE is the fallback for
 * an unknown or empty name, and MASTER is never registered by AudioManager.
 */
namespace DRAVATRO.Audio
{
    public enum AudioBankID
    {
        NONE = 0,
        MASTER,
    }
}
