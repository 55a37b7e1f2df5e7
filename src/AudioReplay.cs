/*
 * Stores the name of the last clip passed to SaveAudio and bumps a counter. During an
 * EZReplayManager replay, it plays the audioClips entry with that name whenever the counter has
 * moved past the last value played.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioReplay : MonoBehaviour
{
    public string audioClip;
    public int recordIndex;
    private int playIndex;
    public List<AudioClip> audioClips;
	
    // Use this for initialization
    void Start()
    {
        audioClip = null;
        recordIndex = 0;
        playIndex = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (EZReplayManager.getCurrentMode() == EZReplayManager.Mode.REPLAY && recordIndex > playIndex)
        {
            // Catching playIndex up means each count plays at most once; several saves between two
            // frames play only the latest name.
            playIndex = recordIndex;
            foreach (AudioClip ac in audioClips)
                if (ac.name == audioClip)
                {
                    GetComponent<AudioSource>().clip = ac;
                    GetComponent<AudioSource>().Play();
                }
        }
    }

    public void SaveAudio(AudioClip _ac)
    {
        if (_ac == null)
            return;
        audioClip = _ac.name;
        recordIndex++;
    }
}
