using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one of its menu lists at a time. GoBack returns to the first list, whichever list was
/// opened since.
/// </summary>
public class MenuSelection : MonoBehaviour
{
    public List<GameObject> menuLists = new List<GameObject>();

    public void SelectList(GameObject list)
    {
        foreach (GameObject menuList in menuLists)
        {
            menuList.SetActive(menuList == list);
        }
    }

    public void GoBack()
    {
        SelectList(menuLists[0]);
    }
}
