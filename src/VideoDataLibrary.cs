/*
 * An editor-created asset listing video clips. Each entry holds a thumbnail, a title, a clip path,
 * and an isChien flag that picks the chien or chat folder and panel.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class VideoData
{
    [SerializeField]
    public Texture2D thumbnail;
    [SerializeField]
    public string title;
    [SerializeField]
    public string clipPath;
    [SerializeField]
    public bool isChien;
}

[CreateAssetMenu(fileName = "VideoDataLibrary", menuName = "QuariTia2019/VideoDataLibrary", order = 0)]
public class VideoDataLibrary : ScriptableObject
{
    [SerializeField]
    public List<VideoData> library;
}
