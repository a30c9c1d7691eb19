/*
 * Drives sound, particles, scoring and respawn for one player or AI body. FixedUpdate stores the
 * velocity, and frames and collisions read that stored value for audio, camera shake, hit sounds
 * and knockback. Touching another player records who hit last; leaving the play area marks the
 * body dead once, credits that hitter, asks the Spawner to respawn the same number after five
 * seconds, and destroys the object six seconds later. Children 0, 1 and 2 must carry the wind,
 * spin and grind audio sources; children 1 and 2 also carry the gib and grind particle systems.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerEffects: MonoBehaviour {
    
    AudioClip explosion;
    AudioClip impact;
    AudioSource windSource;
    AudioSource spinSource;
    AudioSource grindSource;
    CameraController cam;
    ScoreKeeper scoreKeeper;
    Rigidbody2D rigid;
    /// <summary>
    /// Velocity from the last physics step, so collision handlers use the speed the body had before
    /// the physics response to the impact.
    /// </summary>
    public Vector2 oldVelocityVector;
    /// <summary>
    /// Multiplier on the stored velocity for the push given to a hit player: a speed of 10 gives a
    /// force of 400.
    /// </summary>
    float impactForceModifier = 40;
    GameObject spawner;
    /// <summary>
    /// Player number credited on death; it starts as this body's own number, which earns no point.
    /// </summary>
    int lastPlayerHit;
    public int playerNumber;
    bool isDead = false;
    Color playerColor;

    // Use this for initialization
    void Start() {

        // AI bodies take their number from AIController, others from PlayerController; one of the
        // two must be present.
        if (GetComponent<AIController>()) {
            playerNumber = GetComponent<AIController>().playerNumber;
        } else {
            playerNumber = GetComponent<PlayerController>().playerNumber;
        }

        windSource = transform.GetChild(0).GetComponent<AudioSource>();
        spinSource = transform.GetChild(1).GetComponent<AudioSource>();
        grindSource = transform.GetChild(2).GetComponent<AudioSource>();
        scoreKeeper = FindObjectOfType<ScoreKeeper>();

        lastPlayerHit = playerNumber;
        cam = Camera.main.GetComponent<CameraController>();
        spawner = GameObject.Find("Spawner");
        rigid = GetComponent<Rigidbody2D>();
        playerColor = GetComponent<SpriteRenderer>().color;
        // Tints the gib particles on child 1 with the sprite's colour.
        ParticleSystem.MainModule settings = transform.GetChild(1).GetComponent<ParticleSystem>().main;
        settings.startColor = playerColor;
    }

    // Update is called once per frame
    void Update() {
        // The body is out when x leaves -60..60 or y goes above 40 or below -25.
        if (transform.position.x > 60 || transform.position.x < -60 || transform.position.y > 40 || transform.position.y < -25) {
            // Update keeps seeing the body out of bounds every frame, so isDead makes the death
            // sequence run once.
            if(!isDead){
                isDead = true;
                windSource.volume = 0;
                spinSource.volume = 0;

                GetComponent<ParticleSystem>().Play();
                transform.localScale = Vector3.zero;

                // A body that no other player touched since spawning scores nothing for anyone.
                if(lastPlayerHit != playerNumber){
                    scoreKeeper.UpdateScore(lastPlayerHit, 1);
                }
                if (GetComponent<AIController>()) {
                    StartCoroutine(spawner.GetComponent<Spawner>().SpawnAI(playerNumber, 5));
                } else {
                    StartCoroutine(spawner.GetComponent<Spawner>().SpawnPlayer(playerNumber, 5));
                }

                // Integer Random.Range excludes its maximum, so this picks Explosion1 to
                // Explosion5.
                explosion = Resources.Load("Sound/Explosions/Explosion" + Random.Range(1,6)) as AudioClip;
                PlayClipAtPoint(explosion, transform.position, 0.7f);
                // Retagged so other bodies handle hits on the wreck through the Obstacle branch
                // rather than as a player hit.
                gameObject.tag = "Obstacle";
                cam.UpdatePlayerList();

                rigid.isKinematic = true;
                // The respawn coroutine runs on this object and would stop with it, so destruction
                // waits six seconds, past the five-second respawn delay.
                Destroy(gameObject, 6);
            }
        }else{
            if (!isDead) {
                // Audio follows speed: at speed 8 the wind pitch is 1 and its volume 0.08; spin
                // pitch reaches 1 at 300 degrees per second.
                windSource.pitch = oldVelocityVector.magnitude / 8;
                windSource.volume = oldVelocityVector.magnitude / 100;
                spinSource.pitch = Mathf.Abs(rigid.angularVelocity) / 300;
                spinSource.volume = Mathf.Abs(rigid.angularVelocity) / 50000;
            }
        }
    }

    void FixedUpdate() {
        oldVelocityVector = rigid.velocity;
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        // Shake strength scales with pre-impact speed, e.g. speed 25 gives 0.5.
        StartCoroutine(cam.CameraShake(oldVelocityVector.magnitude / 50));
        // Picks Hit1 to Hit9; volume scales with speed, so speed 50 gives 0.5.
        impact = Resources.Load("Sound/Hits/Hit" + Random.Range(1,10)) as AudioClip;
        PlayClipAtPoint(impact, transform.position, oldVelocityVector.magnitude / 100);

        if (collision.gameObject.tag == "Player") {
            // Each body in a player collision records the other's number as its own last hitter.
            lastPlayerHit = collision.gameObject.GetComponent<PlayerEffects>().playerNumber;
            // Pushes the other body along this body's own pre-impact velocity; the other body's
            // handler pushes back the same way.
            collision.rigidbody.AddForce(oldVelocityVector * impactForceModifier);
            // Gib emission rate comes from the other body's stored velocity times 100.
            StartCoroutine(EmitGibs(collision.gameObject.GetComponent<PlayerEffects>().oldVelocityVector * 100));
        }
        else if(collision.gameObject.tag == "Obstacle"){
            Vector2 point = Vector2.zero;

            // Averages the contact points so the grind sparks on child 2 appear where the body
            // touches the wall.
            for(int i = 0; i < collision.contacts.Length; i++){
                point += collision.contacts[i].point;
            }

            point /= collision.contacts.Length;
            transform.GetChild(2).transform.position = point;

            ParticleSystem.MainModule main = transform.GetChild(2).GetComponent<ParticleSystem>().main;
            ParticleSystem.EmissionModule emission = transform.GetChild(2).GetComponent<ParticleSystem>().emission;
            
            if(!transform.GetChild(2).GetComponent<ParticleSystem>().isPlaying){
                transform.GetChild(2).GetComponent<ParticleSystem>().Play();
            }
            // Spark rate and speed follow this body's speed, e.g. speed 10 gives 1000 particles
            // per second at start speed 5.
            emission.rateOverTime = oldVelocityVector.magnitude * 100;
            main.startSpeed = oldVelocityVector.magnitude / 2;
        }
    }

    void OnCollisionStay2D(Collision2D collision) {
        
        //If collision is with wall, but playeris still moving
        if (collision.gameObject.tag == "Obstacle") {
            // Grinding pitch and volume rise with speed while contact lasts; OnCollisionExit2D
            // silences it.
            grindSource.pitch = oldVelocityVector.magnitude / 10;
            grindSource.volume = oldVelocityVector.magnitude / 30;

            Vector2 point = Vector2.zero;

            for (int i = 0; i < collision.contacts.Length; i++) {
                point += collision.contacts[i].point;
            }

            point /= collision.contacts.Length;
            transform.GetChild(2).transform.position = point;

            ParticleSystem.MainModule main = transform.GetChild(2).GetComponent<ParticleSystem>().main;
            ParticleSystem.EmissionModule emission = transform.GetChild(2).GetComponent<ParticleSystem>().emission;

            if (!transform.GetChild(2).GetComponent<ParticleSystem>().isPlaying) {
                transform.GetChild(2).GetComponent<ParticleSystem>().Play();
            }
            emission.rateOverTime = oldVelocityVector.magnitude * 100;
            main.startSpeed = oldVelocityVector.magnitude / 2;
        }
    }

    void OnCollisionExit2D(Collision2D collision) {
        // Any contact ending, not only an obstacle, mutes grinding and stops new sparks; the
        // particle system itself stays playing.
        grindSource.volume = 0;

        ParticleSystem.MainModule main = transform.GetChild(2).GetComponent<ParticleSystem>().main;
        ParticleSystem.EmissionModule emission = transform.GetChild(2).GetComponent<ParticleSystem>().emission;

        emission.rateOverTime = 0;
        main.startSpeed = 0;
    }

    private IEnumerator EmitGibs(Vector3 vector){
        ParticleSystem.MainModule settings = transform.GetChild(1).GetComponent<ParticleSystem>().main;
        playerColor = GetComponent<SpriteRenderer>().color;
        settings.startColor = playerColor;

        ParticleSystem.EmissionModule emmiter = transform.GetChild(1).GetComponent<ParticleSystem>().emission;
        // Rate is the vector's length; Play is issued every frame for about 0.1 seconds of game
        // time.
        emmiter.rateOverTime = vector.magnitude;
        float duration = .1f;
        while(duration >= 0){
            duration -= Time.deltaTime;
            transform.GetChild(1).GetComponent<ParticleSystem>().Play();
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Sets timeScale to 1/amount, with amount clamped to 1..100 (4 gives 0.25), and restores 1
    /// after duration real seconds; realtimeSinceStartup is used because scaled time would stretch
    /// the wait.
    /// </summary>
    private IEnumerator SlowTime(float duration, float amount){
        amount = Mathf.Clamp(amount, 1, 100);
        duration += Time.realtimeSinceStartup;

        Time.timeScale = 1/amount;

        while(duration > Time.realtimeSinceStartup){
            yield return new WaitForEndOfFrame();
        }

        Time.timeScale = 1;
    }

    /// <summary>
    /// Plays the clip from a new object at pos, which is destroyed once the clip length has passed.
    /// </summary>
    public static void PlayClipAtPoint(AudioClip clip, Vector2 pos, float volume) {
        GameObject soundObject = new GameObject(clip.name);
        soundObject.transform.position = pos;
        AudioSource source = soundObject.AddComponent<AudioSource>();
        source.volume = volume;
        source.clip = clip;
        source.Play();
        Destroy(soundObject, clip.length);
    }
}
