/*
 * Keeps the camera at a fixed z over the average position of all Player-tagged bodies, led by
 * their velocities, and eases toward it each frame. Coroutines can take over: MoveToPosition and
 * FollowObject set isMoving, which pauses the centring, and CameraShake jitters the position while
 * centring continues. The player list is cached, so UpdatePlayerList must be called when players
 * appear or vanish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    bool isMoving;

    GameObject[] players;

    /// <summary>
    /// The camera's z position, rewritten into every position this class sets.
    /// </summary>
    public float zoomLevel = -15;
    public float cameraShakiness = 0.15f;
    public float masterVolume = 1.5f;

    float velocityModifier = 2f;

    List<Rigidbody2D> playerRigids = new List<Rigidbody2D>();

    void Start()
    {
        UpdatePlayerList();
    }

    void Update()
    {
        MoveToCenterOfPlayers(5);
    }

    void MoveToCenterOfPlayers(float lerpSpeed)
    {
        // Set by MoveToPosition until it arrives. FollowObject sets it and never clears it.
        if (isMoving)
        {
            return;
        }

        transform.position = new Vector3(transform.position.x, transform.position.y, zoomLevel);

        Vector2 pos = Vector2.zero;
        if (players.Length != 0)
        {
            for (int i = 0; i < playerRigids.Count; i++)
            {
                // Each body counts at its position plus half its velocity. Two players at x 0 and
                // 10, the second moving at 4, centre at (0 + 10 + 2) / 2 = 6.
                pos = new Vector2(pos.x + playerRigids[i].transform.position.x + playerRigids[i].velocity.x / velocityModifier,
                                  pos.y + playerRigids[i].transform.position.y + playerRigids[i].velocity.y / velocityModifier);
            }
            pos = new Vector2(pos.x / playerRigids.Count, pos.y / playerRigids.Count);
        }
        else
        {
            pos = new Vector3(0, 0, 0);
        }

        // Covers 5 × deltaTime of the gap per frame, about a twelfth at 60 fps.
        transform.position = Vector3.Lerp(transform.position, new Vector3(pos.x, pos.y, zoomLevel), lerpSpeed * Time.deltaTime);
    }

    IEnumerator MoveToPosition(Vector3 pos, float speed)
    {
        isMoving = true;

        // The target's z becomes the new zoom level.
        zoomLevel = pos.z;

        while (!Mathf.Approximately(transform.position.x, pos.x) && !Mathf.Approximately(transform.position.y, pos.y))
        {
            Vector3 newPos = Vector3.Lerp(transform.position, pos, speed);
            transform.position = new Vector3(newPos.x, newPos.y, zoomLevel);

            yield return new WaitForEndOfFrame();
        }

        isMoving = false;
    }

    public IEnumerator FollowObject(GameObject target, float speed)
    {
        isMoving = true;
        while (true)
        {
            Vector3 newPos = Vector3.Lerp(transform.position, target.transform.position, speed);
            transform.position = new Vector3(newPos.x, newPos.y, zoomLevel);

            yield return new WaitForEndOfFrame();
        }
    }

    public IEnumerator CameraShake(float intensity)
    {
        // Intensity doubles as remaining time: it drops by deltaTime each frame, so 1 lasts about
        // a second. Offsets are up to ±intensity, eased by intensity × cameraShakiness.
        intensity = Mathf.Clamp(intensity, 0, 1);
        while (intensity > 0)
        {
            Vector3 targetPos = transform.position + new Vector3(Random.Range(-intensity, intensity),
                                                                 Random.Range(-intensity, intensity),
                                                                 0);
            Vector3 newPos = Vector3.Lerp(transform.position, targetPos, intensity * cameraShakiness);
            transform.position = new Vector3(newPos.x, newPos.y, zoomLevel);
            intensity -= Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }
    }

    public void UpdatePlayerList()
    {
        // Rebuilds both lists together so their indices match.
        players = GameObject.FindGameObjectsWithTag("Player");
        playerRigids.Clear();
        for (int i = 0; i < players.Length; i++)
        {
            playerRigids.Add(players[i].GetComponent<Rigidbody2D>());
        }
    }
}
