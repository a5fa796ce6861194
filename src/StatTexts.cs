using System;
using UnityEngine.UI;

/// <summary>
/// One placing on the statistics screen, filled by StatScreen.SetTextBoxes.
/// </summary>
[Serializable]
public class StatTexts
{
    public Text nameText;
    public Text pointText;
    public Text itemAmountText;
    public Text minionAmountText;
}
