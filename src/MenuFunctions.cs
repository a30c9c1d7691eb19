/*
 * Menu actions: loading scenes by name, quitting, and hiding or showing panels by scaling them to
 * zero or one; the object destroys itself once a scene with another build index loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuFunctions : MonoBehaviour {

    int levelIndex;

	// Use this for initialization
	void Awake () {
        // Build index of the scene this object started in, compared in OnLevelWasLoaded.
        levelIndex = SceneManager.GetActiveScene().buildIndex;
	}
    
	// Update is called once per frame
	void Update () {
	}

    public void LoadArena() {

        Debug.Log("Loading Arena");

        SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().name);
        SceneManager.LoadScene("Arena");
	}

	public void LoadMenu() {
        Debug.Log("Loading MEnu");

        // Restores normal speed, since the pause panel and the game end leave it at 0.1.
        Time.timeScale = 1;
        SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().name);
        SceneManager.LoadScene("Menu");
    }

	public void QuitGame() {
        Application.Quit();
	}

	public void ClosePanel(GameObject panel) {
        panel.transform.localScale = Vector3.zero;
    }

    public void OpenPanel(GameObject panel) {
        panel.transform.localScale = new Vector3(1, 1, 1);
    }

    void OnLevelWasLoaded(int level) {
        if(level != levelIndex){
            Destroy(this.gameObject);
        }
    }
}
