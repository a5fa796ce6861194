/*
 * Fills the end-of-match stat panels from a list of player objects. Players are ranked by points,
 * highest first, and the top two, three or four fill the gold, silver, bronze and lollipop panels
 * with name, points, items and minions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StatScreen : MonoBehaviour
{
    [SerializeField]
    StatTexts goldStatTexts, silverStatTexts, bronzeStatTexts, lollipopStatTexts;
    public void SetTextBoxes(List<GameObject> players)
    {
        // OrderByDescending is stable, so players tied on points keep their order from the passed
        // list.
        players = players.OrderByDescending(x => x.GetComponent<Player>().points).ToList();
        List<Player> rankedPlayers = new List<Player>();
        foreach (var player in players)
        {
            rankedPlayers.Add(player.GetComponent<Player>());
        }
        // Nothing is written unless there are at least two players. Panels beyond the player count
        // keep whatever text they already had, so with three players the lollipop panel is left
        // unchanged.
        if (players.Count > 1)
        {
            goldStatTexts.nameText.text = rankedPlayers[0].playerName;
            goldStatTexts.pointText.text = "Points: " + rankedPlayers[0].points;
            goldStatTexts.itemAmountText.text = "Items: " + rankedPlayers[0].treasuresOwned;
            goldStatTexts.minionAmountText.text = "Minions: " + rankedPlayers[0].unitsBuilt;
            silverStatTexts.nameText.text = rankedPlayers[1].playerName;
            silverStatTexts.pointText.text = "Points: " + rankedPlayers[1].points;
            silverStatTexts.itemAmountText.text = "Items: " + rankedPlayers[1].treasuresOwned;
            silverStatTexts.minionAmountText.text = "Minions: " + rankedPlayers[1].unitsBuilt;
            if (players.Count > 2)
            {
                bronzeStatTexts.nameText.text = rankedPlayers[2].playerName;
                bronzeStatTexts.pointText.text = "Points: " + rankedPlayers[2].points;
                bronzeStatTexts.itemAmountText.text = "Items: " + rankedPlayers[2].treasuresOwned;
                bronzeStatTexts.minionAmountText.text = "Minions: " + rankedPlayers[2].unitsBuilt;
                if (players.Count > 3)
                {
                    lollipopStatTexts.nameText.text = rankedPlayers[3].playerName;
                    lollipopStatTexts.pointText.text = "Points: " + rankedPlayers[3].points;
                    lollipopStatTexts.itemAmountText.text = "Items: " + rankedPlayers[3].treasuresOwned;
                    lollipopStatTexts.minionAmountText.text = "Minions: " + rankedPlayers[3].unitsBuilt;
                }
            }
        }
    }
}
