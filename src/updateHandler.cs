/*
 * At startup this fetches a remote version file and compares its version number with versionID. If
 * the remote number is higher, it fades in a window showing the current name, the new name and a
 * description. Otherwise, or if the request fails, it hides the window. Buttons open the download
 * page or fade the window out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;
using TMPro;

public class UpdateHandler : MonoBehaviour
{
    const string downloadURL = "https://github.com/Lannelor/fractalGenerator";
    const int versionID = 3;
    const string versionName = "v1.0";

    public GameObject infoWindow;
    [SerializeField] private TextMeshProUGUI currentVersionNameText;
    [SerializeField] private TextMeshProUGUI newVersionNameText;
    [SerializeField] private TextMeshProUGUI descriptionText;

    IEnumerator Start()
    {
        const string downloadCurentLocation = "https://raw.githubusercontent.com/Lannelor/fractalGenerator/main/Version.currentversion";

        // Download new version data
        // Disposed when the check ends, whatever its result, to free the request's buffers.
        using UnityWebRequest web = UnityWebRequest.Get(downloadCurentLocation);
        yield return web.SendWebRequest();

        if (web.result == UnityWebRequest.Result.Success) {
            // Fields are separated by a semicolon followed by a newline. Index 1 holds the version
            // number, 2 its name and 3 the description. For example, "a;\n4;\nv1.1;\ntext" gives
            // 4, which beats 3, so the window opens.
            var versionData = web.downloadHandler.text.Split(new string[] { ";\n" }, System.StringSplitOptions.None); // Split data

            // A non-numeric field makes int.Parse throw, and too few fields throw on indexing.
            // Either way the coroutine ends and the window keeps its scene state.
            if(int.Parse(versionData[1]) > versionID){  // If new version is newer
                infoWindow.SetActive(true);
                // Alpha is zeroed before the tween so the window fades in from invisible.
                infoWindow.GetComponent<CanvasGroup>().alpha = 0;
                LeanTween.alphaCanvas(infoWindow.GetComponent<CanvasGroup>(), 1, 0.3F);
                currentVersionNameText.text = "Version actuelle: " + versionName;
                newVersionNameText.text = "Nouvelle version: " + versionData[2];
                descriptionText.text = versionData[3];
            } else {
                infoWindow.SetActive(false);
            }
        } else {
            Debug.Log(web.error); // Error !
            infoWindow.SetActive(false);
        }
    }

    public void redirectToDownload(){
        Application.OpenURL(downloadURL);
    }

    public void closeWindow(){
        // The window is deactivated only after the fade-out completes.
        LeanTween.alphaCanvas(infoWindow.GetComponent<CanvasGroup>(), 0, 0.3F).setOnComplete(() => {
            infoWindow.SetActive(false);
        });
    }
}
