using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A kind of file for the file browser: the extensions it lists and the icon its entries show.
/// </summary>
[System.Serializable]
public class fileType
{
    public List<string> extentions;
    public Sprite icon;
}
