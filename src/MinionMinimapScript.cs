/*
 * Puts this object on one of four layers, chosen by the index of the player assigned to the
 * Soldier it watches. Update polls every frame until that Soldier has a player. It then reads the
 * player's MovePosController index once, and the cached player stops further checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MinionMinimapScript : MonoBehaviour
{
    private int playerIndex;
    [SerializeField] private Soldier toyScript;
    private GameObject playerGO;

    // Update is called once per frame
    void Update()
    {
        // While no player is cached, the check repeats every frame. If the cached player object is
        // destroyed, Unity's null check makes this run again.
        if (!playerGO)
        {
            playerGO = toyScript.player;
            if (playerGO)
            {
                playerIndex = (int)toyScript.player.GetComponent<MovePosController>().playerIndex;
                // Indexes 0 to 3 map to layers 14 to 17. Any other index leaves the layer
                // unchanged, but the player is still cached, so the index is not read again.
                switch (playerIndex)
                {
                    case 0:
                        this.gameObject.layer = 14;
                        Debug.Log("Setting layer to 14");
                        break;
                    case 1:
                        this.gameObject.layer = 15;
                        Debug.Log("Setting layer to 15");
                        break;
                    case 2:
                        this.gameObject.layer = 16;
                        Debug.Log("Setting layer to 16");
                        break;
                    case 3:
                        this.gameObject.layer = 17;
                        Debug.Log("Setting layer to 17");
                        break;
                }
            }
        }
    }

    IEnumerator UpdatePlayerIndex()
    {
        if (toyScript.player)
        {
            playerIndex = (int)toyScript.player.GetComponent<MovePosController>().playerIndex;
            switch (playerIndex)
            {
                case 0:
                    Debug.Log("Setting layer to 14");
                    this.gameObject.layer = 14;
                    yield break;
                case 1:
                    Debug.Log("Setting layer to 15");
                    this.gameObject.layer = 15;
                    yield break;
                case 2:
                    Debug.Log("Setting layer to 16");
                    this.gameObject.layer = 16;
                    yield break;
                case 3:
                    Debug.Log("Setting layer to 17");
                    this.gameObject.layer = 17;
                    yield break;
            }
        }
        else
        {
            yield return new WaitForSeconds(1f);
            StartCoroutine(UpdatePlayerIndex());
        }
    }
}
