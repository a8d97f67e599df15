/*
 * Toggles the start and stop buttons for Everyplay gameplay recording. Update mirrors the actual
 * recording state every frame, and stopping a recording opens the sharing dialog.
 */
using UnityEngine;

public class RecordGamePlay : MonoBehaviour {

    public GameObject btn_StartRecord;
    public GameObject btn_StopRecord;

	public void OnReadyForRecording(bool enabled)
	{
		
	}

    void Start() {
        btn_StartRecord.SetActive(true);
    }

    /// <summary>
    /// Replaces the button states set in Record and StopRecord with whatever IsRecording reports.
    /// </summary>
    void Update() {
        btn_StopRecord.SetActive(Everyplay.IsRecording());
        btn_StartRecord.SetActive(!Everyplay.IsRecording());
    }

    public void Record() {
        Everyplay.StartRecording();
        btn_StartRecord.SetActive(false);
        btn_StopRecord.SetActive(true);
    }

    public void StopRecord() {
        Everyplay.StopRecording();
        btn_StartRecord.SetActive(true);
        btn_StopRecord.SetActive(false);
        Everyplay.ShowSharingModal();
    }
}
