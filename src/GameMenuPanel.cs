/*
 * Toggles this panel on each Cancel press through the EventSystem's MenuFunctions, slowing game
 * time to a tenth while it is open and restoring it on close.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameMenuPanel : MonoBehaviour {

    /// <summary>
    /// Starts false, so the first Cancel press opens the panel.
    /// </summary>
    bool isOpen;
    MenuFunctions functions;

    // Use this for initialization
    void Start() {
        functions = GameObject.Find("EventSystem").GetComponent<MenuFunctions>();
    }

    // Update is called once per frame
    void Update() {
        if(Input.GetButtonDown("Cancel")) {
            if (isOpen) {
                functions.ClosePanel(gameObject);
                Time.timeScale = 1;
                isOpen = false;
            } else {
                functions.OpenPanel(gameObject);
                Time.timeScale = .1f;
                isOpen = true;
            }
        }
    }
}
