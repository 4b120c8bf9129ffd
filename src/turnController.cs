/*
 * Coroutine that sets the turn label to the new player, such as "Player 2", then ends after one
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class turnController : MonoBehaviour
{
    public Image turnBox;
    public Text turnLbl;

    public IEnumerator NextTurn(int newPlayer)
    {
        turnLbl.text = "Player " + newPlayer;

        yield return null;
    }
}
