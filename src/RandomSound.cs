/*
 * Serializable picker that returns a random clip from soundsList, never the same index twice in a
 * row when two or more exist. An empty list gives null and a single entry gives that clip.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RandomSound
{
    public List<AudioClip> soundsList;
    protected int lastSound = -1;

    public AudioClip GetRandomSound()
    {
        if (soundsList.Count == 0)
            return null;
        if (soundsList.Count == 1)
            return soundsList[0];

        int index = Random.Range(0, soundsList.Count);
        while (index == lastSound)
            index = Random.Range(0, soundsList.Count);

        lastSound = index;
        return soundsList[index];
    }
}
