using UnityEngine;

/// <summary>
/// A conversation counts as happening while a speaker plays a line or a choice is up, and for a
/// short while after, so the pauses between lines belong to it.
/// </summary>
public static class ConversationMode
{
    private const float LINGER_TIME = 2f;

    private static float _lastActiveTime = float.NegativeInfinity;

    public static bool isConversationHappening
    {
        get
        {
            if ((Speaker.latestSpeaker != null && Speaker.latestSpeaker.isPlaying) ||
                (PlayerCharacter.main != null && PlayerCharacter.main.CurrentSelection != null))
            {
                _lastActiveTime = Time.time;
            }
            return Time.time - _lastActiveTime < LINGER_TIME;
        }
    }
}
