/*
 * Enlarges the text toward double size while the mouse is over it and shrinks it back toward
 * normal size after the mouse leaves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextHighlight : MonoBehaviour {

    void OnMouseOver() {
        // Stops a running shrink so it does not work against the growth.
        StopAllCoroutines();
        if(transform.localScale.x <= 2){
            // Each frame Lerp covers deltaTime times 5 of the remaining gap, e.g. a tenth at 0.02
            // s per frame.
            transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(2, 2, 2), Time.deltaTime * 5f);
        }
    }

    void OnMouseExit() {
        StartCoroutine(ResetText(5));
    }

    private IEnumerator ResetText(float speedModifier) {
        while(transform.localScale.x >= 1){
            transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(1, 1, 1), Time.deltaTime * speedModifier);
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator HighlightText(float speedModifier) {
        while (transform.localScale.x <= 1.5f) {
            transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(2, 2, 2), Time.deltaTime * speedModifier);
            yield return new WaitForEndOfFrame();
        }
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
}
