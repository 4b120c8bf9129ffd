/*
 * Destroys its own GameObject delayTime seconds after Start, using a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class destroyAfterSeconds : MonoBehaviour {

    public float delayTime = 1.0f;
	// Use this for initialization
	void Start () {
        StartCoroutine(Destroy());
	}
	
	
    IEnumerator Destroy()
    {
        yield return new WaitForSeconds(delayTime);
        Destroy(this.gameObject);
    }

}
