/*
 * Ends the game when a block hits the floor while it is flagged neither falling nor fallingWrong
 * and the game is still Playing.
 */
using UnityEngine;

public class floorController : MonoBehaviour {

    gameController gc;
	// Use this for initialization
	void Start () {
        // Needs an object tagged GameController that has a gameController component.
        gc = GameObject.FindGameObjectWithTag("GameController").GetComponent<gameController>();
	}
	
	void OnCollisionEnter (Collision collision) {
		
        if(collision.gameObject.tag == "block")
        {
            if(!collision.gameObject.GetComponent<blockController>().falling && !collision.gameObject.GetComponent<blockController>().fallingWrong)
            {
                if(gc.gameStatus == GameStatus.Playing)
                {
                    gc.GameOver();
                }
            }
        }
	}
}
