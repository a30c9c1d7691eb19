/*
 * Drives a player body with no input. A scan once a second picks the nearest other object tagged
 * Player. Each frame the body rolls and pushes toward that target, jumps when it sinks low or the
 * target is well above, and charges then releases a dash when close. The dash aims along a child
 * pointer that is kept facing the target. Collision callbacks restore jump and dash on any
 * non-player contact and ask the main camera's CameraController to shake.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// An AI-driven player that chases and dashes at the nearest other player.
/// </summary>
public class AIController : MonoBehaviour
{
    /// <summary>
    /// inAir turns true 0.5 s after leaving a contact and false on touching a non-player. Because
    /// of this, a jump or dash is only marked as spent if it is started while airborne.
    /// </summary>
    bool inAir = true;
    bool hasJumped;
    bool hasDashed;
    bool isCharging;

    float movementSpeed = 10f;
    float dashChargeRate = 10f;

    string horizontalAxis;
    string jumpButton;
    string dashButton;
    string verticalDirectionAxis;
    string horizontalDirectionAxis;

    public int playerNumber;
    /// <summary>
    /// Time of the last automatic jump; jumps are kept at least one second apart.
    /// </summary>
    float lastJumpTime;

    Vector2 oldVelocityVector;
    /// <summary>
    /// Vector from this body to nearestEnemy. It is zero while nearestEnemy is this object itself.
    /// </summary>
    Vector3 enemyHeading;

    CameraController cam;

    AudioSource source;
    GameObject pointer;
    GameObject cursor;
    GameObject nearestEnemy;

    SpriteRenderer cubeRenderer;
    Rigidbody2D rigid;

    void Start()
    {
        source = GetComponent<AudioSource>();
        cam = Camera.main.GetComponent<CameraController>();
        rigid = GetComponent<Rigidbody2D>();
        cubeRenderer = GetComponent<SpriteRenderer>();
        pointer = transform.GetChild(0).gameObject;
        cursor = GameObject.Find("Cursor");
        // Uses itself as the "no target" marker, which the steering checks skip, until the first
        // scan finds someone.
        nearestEnemy = gameObject;
        var mainModule = GetComponent<ParticleSystem>().main;

        switch (playerNumber)
        {
            case 1:
                GetComponent<SpriteRenderer>().color = Color.cyan;
                pointer.GetComponent<SpriteRenderer>().color = Color.cyan;
                mainModule.startColor = Color.cyan;
                break;
            case 2:
                GetComponent<SpriteRenderer>().color = Color.red;
                pointer.GetComponent<SpriteRenderer>().color = Color.red;
                mainModule.startColor = Color.red;
                break;
            case 3:
                GetComponent<SpriteRenderer>().color = Color.green;
                pointer.GetComponent<SpriteRenderer>().color = Color.green;
                mainModule.startColor = Color.green;
                break;
            case 4:
                GetComponent<SpriteRenderer>().color = Color.yellow;
                pointer.GetComponent<SpriteRenderer>().color = Color.yellow;
                mainModule.startColor = Color.yellow;
                break;
            default:
                Debug.LogError("Cannot create player; invalid player number");
                Destroy(gameObject);
                break;
        }

        // Rescans for the nearest player every second for as long as the object lives.
        StartCoroutine(FindEnemies(1));
    }

    void Update()
    {
        // A destroyed target compares as null in Unity, so look again at once rather than waiting
        // for the next scan.
        if (!nearestEnemy)
        {
            nearestEnemy = NearestEnemy();
        }
        playerMovement();
        // Refreshed after playerMovement, so movement steers by the heading left from the previous
        // frame or scan.
        enemyHeading = nearestEnemy.transform.position - transform.position;
    }

    void FixedUpdate()
    {
        oldVelocityVector = rigid.velocity;
    }

    void playerMovement()
    {
        pointer.transform.localPosition = Vector3.zero;
        // Faces the pointer's local z along the heading. The Translate then moves it one unit that
        // way while the body, spinning only about z, has forward (0,0,1).
        pointer.transform.rotation = Quaternion.LookRotation(enemyHeading, Vector3.forward);
        pointer.transform.Translate(transform.forward);
        pointer.transform.Rotate(new Vector3(90, 0, 0));

        // Rolls toward the target: a target to the left (negative x difference) gets positive,
        // counter-clockwise torque. Spin is capped at 800 degrees per second.
        if (Mathf.Abs(rigid.angularVelocity) < 800 && nearestEnemy != gameObject)
        {
            if (nearestEnemy.transform.position.x - transform.position.x < 0)
            {
                rigid.AddTorque(2 * Time.deltaTime * movementSpeed, ForceMode2D.Impulse);
            }
            else
            {
                rigid.AddTorque(-2 * Time.deltaTime * movementSpeed, ForceMode2D.Impulse);
            }
        }

        if (nearestEnemy != gameObject)
        {
            // Horizontal nudge scaled by the heading's x direction, so a target straight above or
            // below adds almost nothing.
            rigid.AddForce(Vector2.right * enemyHeading.normalized.x * Time.deltaTime * movementSpeed / 2, ForceMode2D.Impulse);
        }

        // Jumps when fallen below y = -6 or when the target is more than 5 units higher.
        if (transform.position.y < -6 || nearestEnemy.transform.position.y - transform.position.y > 5)
        {
            if (!hasJumped)
            {
                if (Time.time > lastJumpTime + 1)
                {
                    lastJumpTime = Time.time;
                    Jump(10);
                }
            }
        }

        // Starts a dash when the target is within 15 units or the body is within 15 of the world
        // origin. It never starts one while a dash is still charging or already spent in the air.
        if (enemyHeading.magnitude < 15 || transform.position.magnitude < 15)
        {
            if (!hasDashed && !isCharging)
            {
                StartCoroutine(Dash());
            }
        }
    }

    void Jump(float force)
    {
        // Clearing vertical speed first makes every jump the same height however fast the body was
        // falling.
        rigid.velocity = new Vector2(rigid.velocity.x, 0);
        rigid.AddForce(Vector2.up * force, ForceMode2D.Impulse);

        // A jump from the ground leaves hasJumped false, so one more jump stays available in the
        // air.
        if (inAir)
        {
            hasJumped = true;
        }
    }

    IEnumerator Dash()
    {
        isCharging = true;
        source.volume = 0.5f;
        float dashPower = 50;
        // Random.Range with ints returns 50 to 99 and is drawn again on every pass. Charging at 10
        // per second, reaching a draw of 80 takes about 3 s. Leaving the 15-unit radius also ends
        // the charge.
        while (dashPower < Random.Range(50, 100) && transform.position.magnitude < 15)
        {
            dashPower += Time.deltaTime * dashChargeRate;
            source.pitch = dashPower / 50;
            if (dashPower > 100)
            {
                dashPower = Mathf.Clamp(dashPower, 0, 100);
            }
            yield return new WaitForEndOfFrame();
        }

        if (inAir)
        {
            hasDashed = true;
        }

        source.volume = 0;
        rigid.velocity = Vector2.zero;
        rigid.drag = 5;
        // Far out sideways, for example x = 20, the dash pushes back toward the origin instead of
        // toward the target.
        if (Mathf.Abs(transform.position.x) > 15)
        {
            rigid.AddForce(-transform.position.normalized * dashPower, ForceMode2D.Impulse);
        }
        else
        {
            rigid.AddForce(GetPointerHeading() * dashPower, ForceMode2D.Impulse);
        }
        // Drag of 5 for half a second shortens the dash. isCharging clears only afterwards, so no
        // new dash starts meanwhile.
        yield return new WaitForSeconds(0.5f);
        rigid.drag = 0;
        isCharging = false;
    }

    IEnumerator JumpTimer(float time)
    {
        float timePassed = 0;
        while (timePassed < time)
        {
            yield return new WaitForEndOfFrame();
            timePassed += Time.deltaTime;
        }
        inAir = true;
    }

    IEnumerator FindEnemies(float scanInterval)
    {
        while (true)
        {
            nearestEnemy = NearestEnemy();
            if (nearestEnemy)
            {
                enemyHeading = nearestEnemy.transform.position - transform.position;
            }
            else
            {
                enemyHeading = transform.position;
            }

            yield return new WaitForSeconds(scanInterval);
        }
    }

    GameObject NearestEnemy()
    {
        // Returns this object when no other player exists, and never returns null.
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        if (players.Length == 0)
        {
            return gameObject;
        }

        float nearest = 100000f;
        GameObject nearestPlayer = gameObject;

        for (int i = 0; i < players.Length; i++)
        {
            if (players[i] != gameObject)
            {
                float dist = (transform.position - players[i].transform.position).magnitude;
                if (dist < nearest)
                {
                    nearest = dist;
                    nearestPlayer = players[i];
                }
            }
        }
        return nearestPlayer;
    }

    Vector2 GetPointerHeading()
    {
        return pointer.transform.position - transform.position;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag != "Player")
        {
            inAir = false;
            hasJumped = false;
            hasDashed = false;
        }

        // Uses the speed recorded in the last FixedUpdate, before the impact changed it.
        // CameraShake clamps the intensity to 1, so speed 10 gives 2, which becomes 1.
        StartCoroutine(cam.CameraShake(oldVelocityVector.magnitude / 5));
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.tag != "Player")
        {
            inAir = false;
            hasJumped = false;
            hasDashed = false;
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        // inAir turns true half a second after losing any contact.
        StartCoroutine(JumpTimer(0.5f));
    }
}
