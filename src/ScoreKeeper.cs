/*
 * Holds four player scores, animates a player's label when their score changes, and ends the match
 * once any score reaches 15 by showing the winner text and slowing time to a tenth.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoreKeeper : MonoBehaviour {

    /// <summary>
    /// One entry per player, indexed by playerNumber - 1.
    /// </summary>
    public List<int> playerScores = new List<int> { 0, 0, 0, 0 };
    List<int> oldScores = new List<int>(4);
    bool gameEnd;


	// Use this for initialization
	void Start () {
        oldScores = playerScores;
	}
	
	// Update is called once per frame
	void Update () {
        // gameEnd stops a second EndGame call, so the lowest index reaching 15 in that frame wins.
        for(int i = 0; i < playerScores.Count; i ++){
            if(playerScores[i] >= 15 && !gameEnd){
                EndGame(i + 1);
            }
        }

        if(gameEnd){
            // Reapplied every frame so time stays slowed once the match ends.
            Time.timeScale = .1F;
        }
	}

    private IEnumerator UpdateText(int player, int score){
        Text text = GameObject.Find("Player" + player + "Score").GetComponent<Text>();
        text.text = "Player " + player + ": " + score;
        float scale = 1;
        // Grows the label to double size in about 0.1 s of game time, then shrinks it back in
        // about 1 s.
        while(scale < 2){
            scale += Time.deltaTime * 10;
            text.transform.localScale = new Vector3(scale, scale, scale);
            yield return new WaitForEndOfFrame();
        }
        while(scale >1){
            scale -= Time.deltaTime;
            text.transform.localScale = new Vector3(scale, scale, scale);
            yield return new WaitForEndOfFrame();
        }
    }

    private void EndGame(int winner){
        gameEnd = true;
        GameObject.Find("WinnerText").GetComponent<Text>().text = "Player " + winner + " Wins!";
        GameObject.Find("WinnerText").transform.localScale = new Vector3(1, 1, 1);
        Time.timeScale = .1F;
    }

    public void UpdateScore(int player, int change){
        // player is 1-based, so player 2 changes index 1.
        FindObjectOfType<ScoreKeeper>().playerScores[player - 1] += change;
        StartCoroutine(UpdateText(player, playerScores[player - 1]));
    }
}
