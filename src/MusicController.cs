/*
 * Fills the background with a grid of blocks, then resizes and shades each one every frame from
 * the playing music's spectrum. A coroutine keeps picking and playing random clips.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicController : MonoBehaviour
{
    public GameObject blockPrefab;
    List<GameObject> MusicBlocks;

    AudioSource source;

    public AudioClip[] musicClips;

    int blockHeight = 10;
    int blockWidth = 15;
    float blockSeperation = 10;

    void Start()
    {
        source = GetComponent<AudioSource>();

        MusicBlocks = new List<GameObject>(blockHeight*blockWidth);
        for (int b = 0; b < blockHeight; b++)
        {
            for (int i = 0; i < blockWidth; i++)
            {
                // Centres the grid on the origin: x runs -70 to 70 and y -45 to 45 in steps of 10,
                // at z 10.
                MusicBlocks.Add(Instantiate(blockPrefab,
                    new Vector3(i * blockSeperation - ((blockSeperation * blockWidth / 2) - (blockSeperation / 2)),
                                b * blockSeperation - ((blockSeperation * blockHeight / 2) - (blockSeperation / 2)),
                                10),
                    Quaternion.identity));
            }
        }

        // Sets global listener volume for the whole game, not just this source.
        AudioListener.volume = 2;
        source.volume = 0.3f;

        StartCoroutine(PlayMusic());
    }

    void Update()
    {
        float[] samples = new float[256];
        // Block i follows frequency bin i, so the 150 blocks use the lowest 150 of 256 bins.
        source.GetSpectrumData(samples, 0, FFTWindow.Rectangular);

        for (int i = 0; i < MusicBlocks.Count; i++)
        {
            // Clamped to 0..0.01, giving a scale of 0 to 10 and a grey level from 0.3 to 1.
            samples[i] = Mathf.Clamp(samples[i], 0, blockSeperation/1000);
            MusicBlocks[i].transform.localScale = new Vector3(samples[i] * 1000, samples[i] * 1000, samples[i] * 1000);
            float color = Mathf.Clamp(samples[i] * 50, 0.3f, 1);
            Color newColor = new Color(color, color, color);
            MusicBlocks[i].GetComponent<SpriteRenderer>().color = newColor;
        }
    }

    IEnumerator PlayMusic()
    {
        while (true)
        {
            // The int overload of Random.Range excludes 3, so only the first three clips play.
            source.clip = musicClips[Random.Range(0, 3)];
            float songTime = source.clip.length;
            source.Play();
            while (songTime > 0)
            {
                // Unscaled time keeps the wait matched to the clip even if Time.timeScale changes.
                songTime -= Time.unscaledDeltaTime;
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
