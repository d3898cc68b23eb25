/*
 * Holds five serialized UI buttons for broadcasting and recording. EnableAll shows or hides all of
 * them and sets their interactivity together. StartReplayKitBroadcasting reads the broadcast_voice
 * setting, defaulting to false, and logs it along with a camera flag fixed at false. The remaining
 * public methods run no statements.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplayKitButtons : MonoBehaviour
{
    [SerializeField]
    private Button startBroadcastingButton;

    [SerializeField]
    private Button stopBroadcastingButton;

    [SerializeField]
    private Button startRecordingButton;

    [SerializeField]
    private Button stopRecordingButton;

    [SerializeField]
    private Button previewRecordingButton;

    /// <summary>
    /// Null buttons are skipped, so unassigned fields are allowed; interactivity is set before the
    /// active state.
    /// </summary>
    private void ApplyEnable(Button button, bool active, bool interactable)
    {
        if (button != null)
        {
            button.interactable = interactable;

            if (button.gameObject != null)
            {
                button.gameObject.SetActive(active);
            }
        }
    }

    public void EnableAll(bool active, bool interactable)
    {
        ApplyEnable(startBroadcastingButton, active, interactable);
        ApplyEnable(stopBroadcastingButton, active, interactable);
        ApplyEnable(startRecordingButton, active, interactable);
        ApplyEnable(stopRecordingButton, active, interactable);
        ApplyEnable(previewRecordingButton, active, interactable);
    }

    public void CheckEnabled()
    {
    }

    public void PreviewRecording()
    {
    }

    public void StartReplayKitRecording()
    {
    }

    public void StopReplayKitRecording()
    {
    }

    public void StartReplayKitBroadcasting()
    {
        bool useCam = false;
        bool useVO = SettingToggle.GetSetting("broadcast_voice", false);

        Debug.Log("Use Cam: " + useCam.ToString());
        Debug.Log("Use VO: " + useVO.ToString());
    }

    public void StopReplayKitBroadcasting()
    {
    }
}
