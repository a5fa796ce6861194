/*
 * Runs the unit-building menu for the owning player: a list of three buttons for thieves,
 * highwaymen and smugglers. It is navigated with the D-pad, left stick, W, S or the arrow keys,
 * wrapping at both ends. updateScreen rechecks which units are affordable, refreshes troop and
 * resource counts, and shows the selected unit's cost, remaining resources and sprite. It also
 * moves an indicator onto the selected button. Each buy method spends resources and adds a troop
 * only when the flag from the last check allows it, and exiting hands control to the second list
 * of the parent MenuSelection.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;
using XInputDotNetPure;

public class ToyFactoryMenu : MonoBehaviour
{
    /// <summary>
    /// Wood Texts in order:
    /// <br>Wood Texts [0] Current Wood amount</br>
    /// <br>Wood Texts [1] Wood cost</br>
    /// <br>Wood Texts [2] Wood remaining</br>
    /// </summary>
    public Text[] woodTexts = new Text[3];
    /// <summary>
    /// Plastic Texts in order:
    /// <br>Plastic Texts [0] Current Plastic amount</br>
    /// <br>Plastic Texts [1] Plastic cost</br>
    /// <br>Plastic Texts [2] Plastic remaining</br>
    /// </summary>
    public Text[] plasticTexts = new Text[3];
    /// <summary>
    /// Electronic Texts in order:
    /// <br>Electronic Texts [0] Current Electronic amount</br>
    /// <br>Electronic Texts [1] Electronic cost</br>
    /// <br>Electronic Texts [2] Electronic remaining</br>
    /// </summary>
    public Text[] electronicTexts = new Text[3];
    private MenuSelection menuSelection;
    /// <summary>
    /// Index of the selected button: 0 thief, 1 highwayman, 2 smuggler. Awake and OnEnable both
    /// reset it to 0, and it picks the cost shown in updateScreen.
    /// </summary>
    private int selectedButton = 1;

    /// <summary>
    /// True only until the first Update finishes; while it is true, input is ignored and
    /// updateScreen leaves the indicator where it is.
    /// </summary>
    private bool isFirstFrame = true;

    [Space(10)]
    public Image minionImage;
    /// <summary>
    /// Sprites for the selected unit, indexed like the buttons.
    /// </summary>
    public Sprite[] minionSprites;

    private Player player;

    /// <summary>
    /// Minion Amount Texts in order:
    /// <br>[0] Thiefs</br>
    /// <br>[1] Highwaymen</br>
    /// <br>[2] Smugglers</br>
    /// <br>[3] Total amount of troops</br>
    /// </summary>
    public Text[] minionAmountTexts = new Text[4];

    /// <summary>
    /// Minion buttons in order:
    /// <br>(0) Thief Button</br>
    /// <br>(1) Highwayman Button</br>
    /// <br>(2) Smuggler Button</br>
    /// </summary>
    public Button[] tfMenuButtons;

    private MovePosController movepos;
    private GamePadState state;
    private GamePadState prevState;

    #region Bool does player meet requirements to add buttons
    /// <summary>
    /// Set by DisableButtons on every redraw and checked by the matching buy method, so a purchase
    /// goes through only if the last redraw found the unit affordable and within the troop limit.
    /// </summary>
    private bool thiefBool = false;
    private bool hwManBool = false;
    private bool smugglerBool = false;
    #endregion

    /// <summary>
    /// Image moved onto the selected button to mark it.
    /// </summary>
    [SerializeField]
    private Image indicatorImage;

    [Space(10)]
    [Header("Disable Button Colors")]
    public ColorBlock disabledButtonColors;
    
    [Space(10)]
    [Header("Normal Button Colors")]
    public ColorBlock normalButtonColors;

    void Awake()
    {
        menuSelection = GetComponentInParent<MenuSelection>();
        player = transform.parent.GetComponentInParent<Player>();
        movepos = player.gameObject.GetComponent<MovePosController>();

        // Starts on the thief button and draws once, so texts, costs and button colors are filled
        // before the first input.
        selectedButton = 0;
        tfMenuButtons[selectedButton].Select();

        updateScreen();
    }

    void Update()
    {

        // The previous frame's pad state lets each check fire once when a D-pad button is released
        // or the stick crosses 0.6, not on every frame it is held.
        prevState = state;
        state = GamePad.GetState(movepos.playerIndex);

        bool controllerEnabled = movepos.usingGamePad;

        if (!isFirstFrame) {
            if (controllerEnabled) {
                if (state.DPad.Down == ButtonState.Released && prevState.DPad.Down == ButtonState.Pressed || state.ThumbSticks.Left.Y < -0.6f && prevState.ThumbSticks.Left.Y > -0.6f) {
                    selectedButton++;
                    // Down past button 2 wraps to 0 and selects it; the indicator follows
                    // selectedButton through updateScreen.
                    if (selectedButton > 2) {
                        selectedButton = 0;
                        tfMenuButtons[selectedButton].Select();
                    }
                    updateScreen();
                }
                if (state.DPad.Up == ButtonState.Released && prevState.DPad.Up == ButtonState.Pressed || state.ThumbSticks.Left.Y > 0.6f && prevState.ThumbSticks.Left.Y < 0.6f) {
                    selectedButton--;
                    // Up from button 0 wraps to button 2.
                    if (selectedButton < 0) {
                        selectedButton = 2;
                        tfMenuButtons[selectedButton].Select();
                    }
                    updateScreen();
                }

                // Select Unit
                if (state.Buttons.A == ButtonState.Released) {
                    if (prevState.Buttons.A == ButtonState.Pressed) {
                        // Releasing A invokes the selected button's onClick handlers, then
                        // redraws.
                        tfMenuButtons[selectedButton].onClick.Invoke();
                        updateScreen();
                    }
                }
                // Exit UI
                if (state.Buttons.RightShoulder == ButtonState.Released) {
                    if (prevState.Buttons.RightShoulder == ButtonState.Pressed) {
                        // Leaves this menu by switching the parent MenuSelection to its second
                        // list.
                        menuSelection.SelectList(menuSelection.menuLists[1]);
                    }
                }
            } else { // Do keyboard based interaction if controller is disabled
                // GetKeyDown reports each press once, so no previous-state check is needed; S or
                // Down Arrow moves down and W or Up Arrow moves up, with the same wraps.
                if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow)) {
                    selectedButton++;
                    if (selectedButton > 2) {
                        selectedButton = 0;
                        tfMenuButtons[selectedButton].Select();
                    }
                    updateScreen();
                }
                if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow)) {
                    selectedButton--;
                    if (selectedButton < 0) {
                        selectedButton = 2;
                        tfMenuButtons[selectedButton].Select();
                    }
                    updateScreen();
                }

                // Select Unit
                if (Input.GetKeyDown(KeyCode.Space)) {
                    // Space acts like A on the pad.
                    tfMenuButtons[selectedButton].onClick.Invoke();
                    updateScreen();
                }
                // Exit UI
                if (Input.GetKeyDown(KeyCode.E) || Input.GetKeyDown(KeyCode.Q)) {
                    // E or Q exits the same way as the right shoulder button.
                    menuSelection.SelectList(menuSelection.menuLists[1]);
                }
            }
        }

        if (isFirstFrame) {
            isFirstFrame = false;
        }
    }

    private void updateScreen()
    {
        // DisableButtons runs first, so the buy flags and button colors match the current
        // resources and troop points before anything is drawn.
        DisableButtons();
        player.UpdateMinionAmounts();
        player.UpdateResourceUI();

        // Text 1 is the highwayman count and reads troops[2], the slot HighwaymanButton
        // increments; smugglers are in troops[1].
        minionAmountTexts[0].text = player.troops[0].ToString();
        minionAmountTexts[1].text = player.troops[2].ToString();
        minionAmountTexts[2].text = player.troops[1].ToString();

        // Shown as a total over the cap: 2 thieves, 1 highwayman, 0 smugglers, 5 units built and 1
        // dead give 2 + 1 + 0 + 5 - 1 = 7, drawn as 7/10 with a cap of 10.
        int troopTotal = player.thiefs + player.highwaymen + player.smugglers + player.unitsBuilt - player.deadUnits;
        minionAmountTexts[3].text = troopTotal.ToString() + "/" + player.maxTroopsAmount.ToString();

        woodTexts[0].text = player.common.ToString();
        plasticTexts[0].text = player.uncommon.ToString();
        electronicTexts[0].text = player.rare.ToString();

        // Index 1 shows highwayman prices and index 2 smuggler prices, in button order. The
        // remaining amount is not clamped, so 3 wood against a price of 5 shows -2.
        switch (selectedButton) {
            case 0:
                woodTexts[1].text = ("-" + RoundManager.Instance.thiefCommonPrice.ToString());
                plasticTexts[1].text = ("-" + RoundManager.Instance.thiefUncommonPrice.ToString());
                electronicTexts[1].text = ("-" + RoundManager.Instance.thiefRarePrice.ToString());
                woodTexts[2].text = (player.common - RoundManager.Instance.thiefCommonPrice).ToString();
                plasticTexts[2].text = (player.uncommon - RoundManager.Instance.thiefUncommonPrice).ToString();
                electronicTexts[2].text = (player.rare - RoundManager.Instance.thiefRarePrice).ToString();
                minionImage.sprite = minionSprites[0];
                break;
            case 1:
                woodTexts[1].text = ("-" + RoundManager.Instance.highwaymanCommonPrice.ToString());
                plasticTexts[1].text = ("-" + RoundManager.Instance.highwaymanUncommonPrice.ToString());
                electronicTexts[1].text = ("-" + RoundManager.Instance.highwaymanRarePrice.ToString());
                woodTexts[2].text = (player.common - RoundManager.Instance.highwaymanCommonPrice).ToString();
                plasticTexts[2].text = (player.uncommon - RoundManager.Instance.highwaymanUncommonPrice).ToString();
                electronicTexts[2].text = (player.rare - RoundManager.Instance.highwaymanRarePrice).ToString();
                minionImage.sprite = minionSprites[1];
                break;
            case 2:
                woodTexts[1].text = ("-" + RoundManager.Instance.smugglerCommonPrice.ToString());
                plasticTexts[1].text = ("-" + RoundManager.Instance.smugglerUncommonPrice.ToString());
                electronicTexts[1].text = ("-" + RoundManager.Instance.smugglerRarePrice.ToString());
                woodTexts[2].text = (player.common - RoundManager.Instance.smugglerCommonPrice).ToString();
                plasticTexts[2].text = (player.uncommon - RoundManager.Instance.smugglerUncommonPrice).ToString();
                electronicTexts[2].text = (player.rare - RoundManager.Instance.smugglerRarePrice).ToString();
                minionImage.sprite = minionSprites[2];
                break;
            // An out-of-range index is reset to 0 and the screen is drawn again, so the recursion
            // goes one level deep.
            default:
                selectedButton = 0;
                updateScreen();
                break;
        }

        // The indicator stays in place until the first Update has run, so the draws from Awake and
        // the first OnEnable do not move it.
        if (!isFirstFrame) {
            HighlightButton(tfMenuButtons[selectedButton]);
        }
    }

    #region Minion button interactions
    /// <summary>
    /// Spends the thief price in all three resources, adds one to troops[0] and to unitsBuilt, and
    /// logs the root object's name; with thiefBool false it only redraws.
    /// </summary>
    public void ThiefButton()
    {
        if (thiefBool) {
            player.common -= RoundManager.Instance.thiefCommonPrice;
            player.uncommon -= RoundManager.Instance.thiefUncommonPrice;
            player.rare -= RoundManager.Instance.thiefRarePrice;
            player.troops[0]++;
            player.unitsBuilt++;
            print(player.transform.root.gameObject.name);
        }
        updateScreen();
    }

    /// <summary>
    /// Works like ThiefButton, with smuggler prices and troops[1].
    /// </summary>
    public void SmugglerButton()
    {
        if (smugglerBool) {
            player.common -= RoundManager.Instance.smugglerCommonPrice;
            player.uncommon -= RoundManager.Instance.smugglerUncommonPrice;
            player.rare -= RoundManager.Instance.smugglerRarePrice;
            player.troops[1]++;
            player.unitsBuilt++;
        }
        updateScreen();
    }

    /// <summary>
    /// Works like ThiefButton, with highwayman prices and troops[2].
    /// </summary>
    public void HighwaymanButton()
    {
        if (hwManBool) {
            player.common -= RoundManager.Instance.highwaymanCommonPrice;
            player.uncommon -= RoundManager.Instance.highwaymanUncommonPrice;
            player.rare -= RoundManager.Instance.highwaymanRarePrice;
            player.troops[2]++;
            player.unitsBuilt++;
        }
        updateScreen();
    }
    #endregion

    /// <summary>
    /// A button is disabled, and its buy flag cleared, when any resource is below that unit's price
    /// or the points after buying would reach maxTroopsAmount. A thief adds 1 point, a highwayman 3
    /// and a smuggler 2. With 6 points and a cap of 9, a thief (7) and a smuggler (8) stay enabled
    /// but a highwayman (9) is disabled.
    /// </summary>
    private void DisableButtons()
    {
        for (int i = 0; i < tfMenuButtons.Length; i++) {
            switch (i) {
                case 0:
                    if (player.common < RoundManager.Instance.thiefCommonPrice || player.uncommon < RoundManager.Instance.thiefUncommonPrice || player.rare < RoundManager.Instance.thiefRarePrice || (CalcUnitPoints()+1) >= player.maxTroopsAmount) {
                        tfMenuButtons[i].colors = disabledButtonColors;
                        thiefBool = false;
                    } else {
                        tfMenuButtons[i].colors = normalButtonColors;
                        thiefBool = true;
                    }
                    break;
                case 1:
                    if (player.common < RoundManager.Instance.highwaymanCommonPrice || player.uncommon < RoundManager.Instance.highwaymanUncommonPrice || player.rare < RoundManager.Instance.highwaymanRarePrice || (CalcUnitPoints()+3) >= player.maxTroopsAmount) {
                        tfMenuButtons[i].colors = disabledButtonColors;
                        hwManBool = false;
                    } else {
                        tfMenuButtons[i].colors = normalButtonColors;
                        hwManBool = true;
                    }
                    break;
                case 2:
                    if (player.common < RoundManager.Instance.smugglerCommonPrice || player.uncommon < RoundManager.Instance.smugglerUncommonPrice || player.rare < RoundManager.Instance.smugglerRarePrice || (CalcUnitPoints() + 2) >= player.maxTroopsAmount) {
                        tfMenuButtons[i].colors = disabledButtonColors;
                        smugglerBool = false;
                    } else {
                        tfMenuButtons[i].colors = normalButtonColors;
                        smugglerBool = true;
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <returns>Total Unit Points</returns>
    private int CalcUnitPoints()
    {
        // Points are units built minus units lost; each purchase adds one to unitsBuilt, whatever
        // the unit type.
        return player.unitsBuilt - player.deadUnits;
    }

    /// <summary>
    /// Each time the menu becomes active, the selection returns to the thief button and the screen
    /// is redrawn.
    /// </summary>
    private void OnEnable()
    {
        selectedButton = 0;
        tfMenuButtons[selectedButton].Select();
        updateScreen();
    }

    /// <summary>
    /// Moves the indicator image to the button's RectTransform world position; the button itself is
    /// not recolored.
    /// </summary>
    private void HighlightButton(Button button)
    {
        RectTransform buttonTransform = button.GetComponent<RectTransform>();

        indicatorImage.rectTransform.position = buttonTransform.position;
    }
}
