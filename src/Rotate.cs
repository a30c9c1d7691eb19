using UnityEngine;

public class Rotate: MonoBehaviour { 

    public float speed = 10;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // speed is in degrees per second about the z axis.
        transform.Rotate(new Vector3(0,0, speed * Time.deltaTime));
	}
}
