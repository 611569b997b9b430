/*
 * Lists the clips in libraryData as thumbnails under a chien or chat panel, lets one be selected
 * and plays it by URL in videoPlayer. Thumbnails are built in Awake only when local. A local play
 * hides the library and sends the clip's list index through callApp. PlayFromIndex plays the entry
 * at a given index of that same list. Reaching a clip's end hides the player.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Video;

public class VideoLibrary : MonoBehaviour
{
    public Transform videosTransformChien, videosTransformChat;
    public GameObject videosObjectChien, videosObjectChat;
    public VideoThumbnail thumbnailPrefab;
    public VideoPlayer videoPlayer;
    public Button button;
    public VideoDataLibrary libraryData;
    public Button buttonSelectorChien, buttonSelectorChat;

    private VideoThumbnail currentThumbnail;
    public CallApp callApp;
    public bool local = false;

    public void ShowAnimalPanel(bool isChien)
    {
        // The button for the panel already shown is disabled, so only the other one can be
        // pressed.
        buttonSelectorChien.interactable = !isChien;
        buttonSelectorChat.interactable = isChien;
        videosObjectChien.SetActive(isChien);
        videosObjectChat.SetActive(!isChien);
    }
    public void ToggleVideoLibrary()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }

    private void SelectVideo(VideoThumbnail thumbnail)
    {
        if (currentThumbnail != null)
            currentThumbnail.ShowSelect(false);
        currentThumbnail = thumbnail;
        currentThumbnail.ShowSelect(true);
        button.interactable = true;
    }

    /// <summary>
    /// Requires a selected thumbnail. currentThumbnail stays null until SelectVideo runs, which is
    /// also what enables the button.
    /// </summary>
    public void PlayCurrent()
    {
        videoPlayer.gameObject.SetActive(true);
        // Removing before adding keeps exactly one HideVideo handler, however many times a clip is
        // played.
        videoPlayer.loopPointReached -= HideVideo;
        videoPlayer.loopPointReached += HideVideo;
        // The URL is the fixed host, then chien/ or chat/ from the entry's flag, then its
        // clipPath.
        videoPlayer.url = "http://videos.vetconsult.example/" + (currentThumbnail.data.isChien ? "chien/" : "chat/") + currentThumbnail.data.clipPath;
        videoPlayer.Play();
        if(local)
        {
            gameObject.SetActive(false);
            // IndexOf compares by reference here, giving the position of this exact entry.
            callApp.SendVideoOrder(libraryData.library.IndexOf(currentThumbnail.data));
        }
    }

    private void Awake()
    {
        if (local)
        {
            foreach (VideoData vd in libraryData.library)
            {
                VideoThumbnail vt = Instantiate(thumbnailPrefab, vd.isChien ? videosTransformChien : videosTransformChat);
                vt.FeedVideo(vd, SelectVideo);
            }
        }
        Consultation c = GameObject.FindObjectOfType<CallManager>().consultation;
        // Requires a CallManager in the scene. The chien panel is shown when there is no
        // consultation or its species is DOG; any other species shows chat.
        ShowAnimalPanel(c==null||c.animal.species== "DOG" );
    }

    private void HideVideo(VideoPlayer source)
    {
        videoPlayer.Stop();
        videoPlayer.clip = null;
        videoPlayer.gameObject.SetActive(false);
    }

    internal void PlayFromIndex(int v)
    {
        videoPlayer.gameObject.SetActive(true);
        // v must be a valid index into the library, or the list indexer throws.
        VideoData vd = libraryData.library[v];
        videoPlayer.loopPointReached -= HideVideo;
        videoPlayer.loopPointReached += HideVideo;
        videoPlayer.url = "http://videos.vetconsult.example/" + (vd.isChien ? "chien/" : "chat/") + vd.clipPath;
        videoPlayer.Play();
    }
}
