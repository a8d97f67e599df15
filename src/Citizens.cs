/*
 * Loops a crowd character between a relaxed idle and a randomly chosen named animation. Each phase
 * sets one Animator bool, holds it for 3 to 14 whole seconds, clears it and starts the other
 * phase's coroutine.
 */
using UnityEngine;
using System.Collections;

public class Citizens : MonoBehaviour {


    Animator anim;
    public string[] animNames;

    void Start()
    {
        anim = GetComponent<Animator>();
        StartCoroutine(Idle());
    }

    IEnumerator Idle()
    {
        anim.SetBool("Relax", true);
        int rnd = Random.Range(3, 15);
        yield return new WaitForSeconds(rnd);
        anim.SetBool("Relax", false);
        StartCoroutine(OtherAnimation());
    }

    IEnumerator OtherAnimation()
    {
        int rndTime = Random.Range(3, 15);
        int randomanim = Random.Range(0, animNames.Length);
        anim.SetBool(animNames[randomanim], true);
        yield return new WaitForSeconds(rndTime);
        anim.SetBool(animNames[randomanim], false);
        StartCoroutine(Idle());
    }
}
