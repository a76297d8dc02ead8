/*
 * Shows "+ " followed by the message, plays the Animation's default clip and destroys the object
 * after the clip's length. Init must be called after spawning, as EffectUtils does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EffectIncreaseCoinLoader : MonoBehaviour
{
    public Text MyText;
    public Animation MyAnimation;

    public void Init(string msg)
    {
        StartCoroutine(IEInit(msg));
    }

    private IEnumerator IEInit(string msg)
    {
        MyText.text = "+ " + msg;
        MyAnimation.Play();

        yield return new WaitForSeconds(MyAnimation.clip.length);

        Destroy(gameObject);
    }
}
