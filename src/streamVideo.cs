/*
 * Prepares the VideoPlayer on Start and checks once a second in a coroutine until it is ready. It
 * then shows the player's texture on the RawImage and starts playback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;


public class streamVideo : MonoBehaviour
{
    [SerializeField]
    public RawImage rawImage;
    [SerializeField]
    public VideoPlayer videoPlayer;

    
    void Start()
    {
        StartCoroutine(PlayVideo());

    }
    IEnumerator PlayVideo()
    {
        videoPlayer.Prepare();
        // A single WaitForSeconds is reused on every check instead of creating a new one each time
        // round the loop.
        WaitForSeconds waitForSeconds = new WaitForSeconds(1);
        while (!videoPlayer.isPrepared)
        {
            yield return waitForSeconds;
        }
        // White leaves the video's colours untinted.
        rawImage.color = Color.white;
        rawImage.texture = videoPlayer.texture;
        videoPlayer.Play();
    }

}
