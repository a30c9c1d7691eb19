/*
 * Turns one human's input into movement for a player body. Start maps playerNumber to a colour and
 * named input axes. Each frame, rolling and pushing follow the horizontal axis, and the jump
 * button jumps. Holding dash charges power, and releasing it launches the body along a child
 * pointer. Player 1 aims that pointer at the Cursor object; other players aim with two direction
 * axes. Collisions with non-players restore jump and dash and shake the main camera.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Basic controller that takes input from the controller.
/// </summary>
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// inAir becomes true 0.5 s after leaving a contact and false on touching a non-player. Jumps
    /// and dashes only count as spent while it is true.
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

    Vector2 oldVelocityVector;

    CameraController cam;

    AudioSource source;
    GameObject pointer;
    GameObject cursor;

    SpriteRenderer cubeRenderer;
    Color playerColor;
    Rigidbody2D rigid;

    void Start()
    {
        source = GetComponent<AudioSource>();
        cam = Camera.main.GetComponent<CameraController>();
        rigid = GetComponent<Rigidbody2D>();
        cubeRenderer = GetComponent<SpriteRenderer>();
        pointer = transform.GetChild(0).gameObject;
        // The object named Cursor; only player 1 aims with it.
        cursor = GameObject.Find("Cursor");

        var mainModule = GetComponent<ParticleSystem>().main;

        switch (playerNumber)
        {
            case 1:
                playerColor = Color.cyan;
                GetComponent<SpriteRenderer>().color = Color.cyan;
                pointer.GetComponent<SpriteRenderer>().color = Color.cyan;
                mainModule.startColor = Color.cyan;
                // Player 1 has no direction axes, because it aims with the cursor instead.
                horizontalAxis = "Player1Horizontal";
                jumpButton = "Player1Jump";
                dashButton = "Player1Dash";
                break;
            case 2:
                playerColor = Color.red;
                GetComponent<SpriteRenderer>().color = Color.red;
                pointer.GetComponent<SpriteRenderer>().color = Color.red;
                mainModule.startColor = Color.red;
                horizontalAxis = "Player2Horizontal";
                verticalDirectionAxis = "Player2VerticalDirection";
                horizontalDirectionAxis = "Player2HorizontalDirection";
                jumpButton = "Player2Jump";
                dashButton = "Player2Dash";
                break;
            case 3:
                playerColor = Color.green;
                GetComponent<SpriteRenderer>().color = Color.green;
                pointer.GetComponent<SpriteRenderer>().color = Color.green;
                mainModule.startColor = Color.green;
                horizontalAxis = "Player3Horizontal";
                verticalDirectionAxis = "Player3VerticalDirection";
                horizontalDirectionAxis = "Player3HorizontalDirection";
                jumpButton = "Player3Jump";
                dashButton = "Player3Dash";
                break;
            case 4:
                playerColor = Color.yellow;
                GetComponent<SpriteRenderer>().color = Color.yellow;
                pointer.GetComponent<SpriteRenderer>().color = Color.yellow;
                mainModule.startColor = Color.yellow;
                horizontalAxis = "Player4Horizontal";
                verticalDirectionAxis = "Player4VerticalDirection";
                horizontalDirectionAxis = "Player4HorizontalDirection";
                jumpButton = "Player4Jump";
                dashButton = "Player4Dash";
                break;
            default:
                Debug.LogError("Cannot create player; invalid player number");
                // Any number outside 1 to 4 removes the player.
                Destroy(gameObject);
                break;
        }
    }

    void Update()
    {
        playerMovement();
    }

    void FixedUpdate()
    {
        oldVelocityVector = rigid.velocity;
    }

    void playerMovement()
    {
        if (playerNumber == 1)
        {
            pointer.transform.localPosition = Vector3.zero;
            // Points the pointer's local z at the cursor. The Translate pushes it one unit that
            // way while the body's forward is (0,0,1).
            pointer.transform.rotation = Quaternion.LookRotation(cursor.transform.position - transform.position, Vector3.forward);
            pointer.transform.Translate(transform.forward);
            pointer.transform.Rotate(new Vector3(90, 0, 0));
        }
        else
        {
            pointer.transform.localPosition = Vector3.zero;
            // With no aim input the pointer is hidden and stays at the body's centre.
            // GetPointerHeading then returns zero, so a dash released now just stops the body.
            if (Input.GetAxis(horizontalDirectionAxis) == 0 && Input.GetAxis(verticalDirectionAxis) == 0)
            {
                pointer.transform.rotation = Quaternion.LookRotation(new Vector3(0, 1, transform.position.z), Vector3.forward);
                pointer.transform.localScale = new Vector3(0, 0, 0);
            }
            else
            {
                // The raw axis values are negated, then the pointer is turned 90° about its up
                // axis and pushed out along its facing.
                pointer.transform.rotation = Quaternion.LookRotation(new Vector3(-Input.GetAxis(horizontalDirectionAxis), -Input.GetAxis(verticalDirectionAxis), transform.position.z), Vector3.forward);
                pointer.transform.Rotate(Vector3.up, 90);
                pointer.transform.Translate(transform.forward);
                pointer.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            }
            // A final 90° about x lays the pointer sprite flat in the view.
            pointer.transform.Rotate(new Vector3(90, 0, 0));
        }

        if (Mathf.Abs(rigid.angularVelocity) < 800)
        {
            // Pushing left (negative input) gives positive, counter-clockwise torque. New torque
            // is only added below 800 degrees per second.
            rigid.AddTorque(-Input.GetAxis(horizontalAxis) * Time.deltaTime * movementSpeed, ForceMode2D.Impulse);
        }

        // The push is scaled by deltaTime, so it is steady across frame rates.
        rigid.AddForce(Vector2.right * Input.GetAxis(horizontalAxis) * Time.deltaTime * movementSpeed / 2, ForceMode2D.Impulse);

        if (Input.GetButtonDown(jumpButton) && !hasJumped)
        {
            Jump(10f);
        }

        if (Input.GetButtonDown(dashButton) && !hasDashed && !isCharging)
        {
            StartCoroutine(Dash());
            // Set right after starting, and before the next frame, so later frames cannot start a
            // second charge.
            isCharging = true;
        }

    }

    void Jump(float force)
    {
        // Clearing vertical speed first makes each jump the same height.
        rigid.velocity = new Vector2(rigid.velocity.x, 0);
        rigid.AddForce(Vector2.up * force, ForceMode2D.Impulse);

        // A ground jump leaves hasJumped false, so one air jump remains.
        if (inAir)
        {
            hasJumped = true;
        }
    }

    IEnumerator Dash()
    {
        float dashPower = 50;
        // Charges while the button is held, at 10 per second from 50. Holding for 3 s gives 80,
        // and power caps at 100 after 5 s. Pitch rises from 1 to 2 and volume from about 0.17 to
        // 0.33.
        while (Input.GetButton(dashButton) || Input.GetButtonDown(dashButton))
        {
            dashPower += Time.deltaTime * dashChargeRate;
            source.volume = dashPower / 300;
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
        // The impulse is the pointer offset times power: about one unit times 80 after a 3 s hold.
        rigid.AddForce(GetPointerHeading() * dashPower, ForceMode2D.Impulse);
        // Drag of 5 for half a second damps the dash. A new charge cannot start until it ends.
        yield return new WaitForSeconds(0.5f);
        rigid.drag = 0;
        isCharging = false;
    }

    IEnumerator Flash()
    {
        while (!hasDashed)
        {
            yield return new WaitForEndOfFrame();
        }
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

        // Uses the speed from the last physics step, before the impact changed it. The value is
        // divided by 5 and CameraShake clamps it to at most 1.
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
