/*
 * Holds one player's resource counts, troop counts per toy type and end-of-round statistics, and
 * shows them in the ResourceUI text fields. Start builds troops from thiefs, smugglers and
 * highwaymen, so index 0 is thieves, 1 smugglers and 2 highwaymen; AddToys and UpdateMinionAmounts
 * rely on that order and on Start having run first. IncreaseResource adds an Item's values and
 * refreshes the resource text, while Death shows the defeat UI, tells RoundManager and deactivates
 * the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityEngine.EventSystems;

public class Player : MonoBehaviour
{

    [HideInInspector]
    public Camera playerCamera;

    public bool alive;

    public string playerName;

    public GameObject playerBase;

    public float moveSpeed;

    public int unitsBuilt;
    public int rareTreasuresOwned;
    public int treasuresOwned;
    public int treasuresStolen;
    public int enemyUnitsDefeated;
    public int deadUnits;

    public int common;
    public int uncommon;
    public int rare;
    public int points;
    public int toyPool = 10;

    public ResourceUI resourceUI;
    //lis of toys
    public List<GameObject> toys = new List<GameObject>();
    //amount of toys
    public List<int> troops = new List<int>();

    public int thiefs = 10;
    public int smugglers = 10;
    public int highwaymen = 10;

    public int maxTroopsAmount = 100;

    public GameObject defeatUI;

    /// <summary>
    /// Runs in the editor whenever inspector values change, so the resource text follows edited
    /// counts; it needs resourceUI and its Text fields assigned.
    /// </summary>
    private void OnValidate()
    {
        UpdateResourceUI();
    }

    void Start()
    {
        troops.Add(thiefs);
        troops.Add(smugglers);
        troops.Add(highwaymen);

        UpdateResourceUI();
        UpdateMinionAmounts();

        if (WorldManager.Instance.networking)
        {
            RoundManager.Instance.AddPlayer(gameObject);
        }
    }

    public void Death()
    {
        print("Dead");
        defeatUI.SetActive(true);
        alive = false;
        RoundManager.Instance.PlayerDied();
        gameObject.SetActive(false);
    }

    public void IncreaseResource(GameObject item)
    {
        common += item.GetComponent<Item>().common;
        uncommon += item.GetComponent<Item>().uncommon;
        rare += item.GetComponent<Item>().rare;

        // Points accumulate the item's value, so the money text shows the running total.
        points += item.GetComponent<Item>().value;

        UpdateResourceUI();
    }

    public void AddToys(GameObject toy)
    {
        Soldier.ToyType type = toy.GetComponent<Soldier>().toyType;

        // A toy type other than these three leaves troops unchanged, though the counts are still
        // redisplayed.
        switch (type)
        {
            case Soldier.ToyType.Thief:
                troops[0]++;
                break;

            case Soldier.ToyType.Smuggler:
                troops[1]++;
                break;

            case Soldier.ToyType.Highwayman:
                troops[2]++;
                break;
        }

        UpdateMinionAmounts();
    }

    public void UpdateResourceUI()
    {
        // Each count gets an "x " prefix, so common 3 shows "x 3", while points get a "$" prefix.
        resourceUI.commonText.text = "x " + common;
        resourceUI.unCommonText.text = "x " + uncommon;
        resourceUI.rareText.text = "x " + rare;
        resourceUI.money.text = "$" + points;
    }

    public void UpdateMinionAmounts()
    {
        resourceUI.thiefText.text = troops[0].ToString();
        resourceUI.smugglerText.text = troops[1].ToString();
        resourceUI.hwManText.text = troops[2].ToString();
    }

    public void ReceiveHonorics(StatisticData data)
    {
        // Points are overwritten with the received score rather than added to, and the other
        // statistics are copied one to one.
        points = data.score;
        unitsBuilt = data.built;
        rareTreasuresOwned = data.rares;
        treasuresOwned = data.owned;
        treasuresStolen = data.stolen;
        enemyUnitsDefeated = data.kills;
        deadUnits = data.deaths;
    }
}

[Serializable]
public class ResourceUI
{
    public Text commonText;
    public Text unCommonText;
    public Text rareText;
    public Text money;
    public Text thiefText;
    public Text hwManText;
    public Text smugglerText;

    public ItemScrapMenu itemScrapMenu;
}
