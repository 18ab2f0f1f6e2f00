/*
 * Shows one entry of a file browser: Start sets its name label and picks an icon (disk, directory,
 * or a file icon looked up by extension). OpenDirectory lets a directory or disk entry ask
 * interfaceManager to show the path one level deeper.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class filePrefabScript : MonoBehaviour
{
    public string fileName;
    public string extention;
    public int spriteID;
    public bool isDirectory;
    public bool isDisk;
    public List<fileType> filesTypes;
    public Sprite typeNotFound;
    public Sprite disk;
    public Sprite directory;

    private bool matchType;

    [SerializeField] private TextMeshProUGUI textReference;
    [SerializeField] private Image iconReference;

    private void Start()
    {
        textReference.text = fileName;

        if (!isDisk) {
            if (!isDirectory) {
                // The loop does not break, so if several types list the extension, the last
                // matching type in filesTypes sets the icon.
                foreach (var type in filesTypes) {
                    if(type.extentions.Contains(extention)){
                        iconReference.sprite = type.icon;
                        matchType = true;
                    }
                }

                if(!matchType){
                    iconReference.sprite = typeNotFound;
                }
            } else {
                iconReference.sprite = directory;
            }
        } else {
            iconReference.sprite = disk;
        }
    }

    public void OpenDirectory(){
        if(isDirectory || isDisk){
            // A disk named D appends "D:" to currentPath. A directory appends only its name, with
            // no separator added here.
            interfaceManager.IMInstance.DisplayPath(interfaceManager.IMInstance.currentPath + fileName + (isDisk ? ":" : ""));
        }
    }
}
