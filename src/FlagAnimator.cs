/*
 * Cycles a UI Image through every sprite loaded from one Resources path, in an endless coroutine
 * that wraps to the first sprite after the last.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FlagAnimator : MonoBehaviour
{
    public string TextureName;
    Image flagImage;

    public float framesPerSecond = 10f;

    float timer = 0;

    int index = 0;

    Sprite[] subSprites;

    // Use this for initialization
    void Start()
    {
        subSprites = Resources.LoadAll<Sprite>(TextureName);
        flagImage = gameObject.GetComponent<Image>();
        flagImage.sprite = subSprites[0];

        StartCoroutine(updateSprite());
    }

    IEnumerator updateSprite()
    {
        while (true)
        {
            // The delay is read on each pass, so at the default 10 frames per second each sprite
            // shows for 0.1 s.
            yield return new WaitForSeconds(1f / framesPerSecond);
            index++;
            if (index >= subSprites.Length)
            {
                index = 0;
            }
            flagImage.sprite = subSprites[index];
        }
    }
}
