/*
 * Spawns the configured humans and AI one second after start, numbering humans from 1 and AI after
 * them, and respawns a given number on request after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Spawner : MonoBehaviour {

    public int playerCount = 1;
    public int AICount = 3;
    CameraController cam;

	// Use this for initialization
	void Start () {
        cam = Camera.main.GetComponent<CameraController>();
        for(int i= 1; i <= playerCount; i++){
            StartCoroutine(SpawnPlayer(i, 1));
        }

        // With 1 player and 3 AI, the AI take numbers 2, 3 and 4.
        for (int i = playerCount + 1; i <= AICount + playerCount; i++) {
            StartCoroutine(SpawnAI(i, 1));
        }
	}

	// Update is called once per frame
	void Update () {
        
	}

    public IEnumerator SpawnPlayer(int playerNumber, float delay){
        yield return new WaitForSeconds(delay);
        // Loads the Player prefab from Resources and places it at a random integer x from -10 to 9
        // at height 10, then has the camera refresh its player list.
        GameObject player = Instantiate(Resources.Load("Player"), new Vector3(Random.Range(-10, 10), 10, 0), Quaternion.identity) as GameObject;
        player.GetComponent<PlayerController>().playerNumber = playerNumber;
        cam.UpdatePlayerList();
    }

    public IEnumerator SpawnAI(int playerNumber, float delay) {
        yield return new WaitForSeconds(delay);
        GameObject player = Instantiate(Resources.Load("AI"), new Vector3(Random.Range(-10, 10), 10, 0), Quaternion.identity) as GameObject;
        player.GetComponent<AIController>().playerNumber = playerNumber;
        cam.UpdatePlayerList();
    }
}
