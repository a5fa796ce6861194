/*
 * Shows the vaults of the player's base as six buttons, each with its stored item's sprite,
 * common, uncommon and rare amounts and value. The player moves a selection over the buttons and
 * can trigger the selected one. Awake copies the vault references from the player's PlayerBase,
 * and UpdateScreen redraws from them after every move or press. Each frame, input comes from the
 * XInput pad at the player's index, or from the keyboard when the player is not using a gamepad.
 * Moves wrap around as two rows of three, and the exit input hands control back to the first list
 * of the parent MenuSelection.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;

public class ItemScrapMenu : MonoBehaviour
{
    /// <summary>
    /// Vault references copied once in Awake; slot i matches button i, image i and texts 4*i to
    /// 4*i+3.
    /// </summary>
    private Vault[] vaults = new Vault[6];
    public Image[] itemImages = new Image[6];
    /// <summary>
    /// Four texts per vault, in the order common, uncommon, rare and value, so the list needs four
    /// entries for every element of itemImages.
    /// </summary>
    public List<Text> itemTexts = new List<Text>();
    public Text[] resourceTexts = new Text[3];
    private MenuSelection menuSelection;
    public Sprite noItemImage;

    /// <summary>
    /// True only until the first Update finishes; it is set once at construction and OnEnable does
    /// not reset it.
    /// </summary>
    private bool isFirstFrame = true;

    private Player player;
    private MovePosController movepos;

    /// <summary>
    /// XInput GamePad state
    /// </summary>
    private GamePadState state;
    /// <summary>
    /// Previous frame's <see cref="XInputDotNetPure.GamePadState"/>
    /// </summary>
    private GamePadState prevState;

    /// <summary>
    /// Buttons for the six storage slots, in vault order
    /// </summary>
    public Button[] iSMenuButtons;
    /// <summary>
    /// Button whose image was last tinted by HighlightButton, kept so its tint can be restored when
    /// the selection moves.
    /// </summary>
    private Button highlightedButton;
    /// <summary>
    /// Index 0 to 5; left and right step by one and up and down by three, so the slots are
    /// navigated as two rows of three.
    /// </summary>
    private int selectedButton;
    
    [Space(10)]
    [Header("Disable Button Colors")]
    public ColorBlock disabledButtonColors;
    
    [Space(10)]
    [Header("Normal Button Colors")]
    public ColorBlock normalButtonColors;
    
    [Space(10)]
    [Header("Highlighted Button Colors")]
    public ColorBlock highlighterButtonColors;
    void Awake()
    {
        // Player lookup starts at this object's parent, and MovePosController on the player
        // supplies the pad index and the gamepad flag read each frame.
        menuSelection = GetComponentInParent<MenuSelection>();
        player = transform.parent.GetComponentInParent<Player>();
        movepos = player.gameObject.GetComponent<MovePosController>();

        // The loop runs over the base's vault count, so the base may have at most six vaults, the
        // size of the local array.
        for(int i = 0; i < player.playerBase.GetComponent<PlayerBase>().vaults.Length; i++) {
            vaults[i] = player.playerBase.GetComponent<PlayerBase>().vaults[i];
        }

        // Starts on the first slot and draws once, so the grid is filled before any input.
        selectedButton = 0;
        iSMenuButtons[selectedButton].Select();
        UpdateScreen();
    }

    void Update()
    {
        // Keeping the last frame's state lets the checks below fire once per press or stick push,
        // not on every frame it is held.
        prevState = state;
        state = GamePad.GetState(movepos.playerIndex);

        bool controllerEnabled = movepos.usingGamePad;

        // The first Update only records pad state, so every edge is judged against a reading taken
        // in an earlier frame.
        if (!isFirstFrame) {
            // A D-pad direction fires when it is released. The stick fires when its axis crosses
            // 0.6 between two frames: X going from 0.5 to 0.7 moves right once, and holding it at
            // 0.9 does not repeat.
            if (controllerEnabled) {
                // Analog/D-Pad based inventory selection
                if (state.DPad.Right == ButtonState.Released && prevState.DPad.Right == ButtonState.Pressed || state.ThumbSticks.Left.X > 0.6f && prevState.ThumbSticks.Left.X < 0.6f) {
                    selectedButton++;
                    // Right from slot 5 wraps to slot 0.
                    if (selectedButton > 5) {
                        selectedButton = 0;
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    } else {
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    }
                    UpdateScreen();
                }
                if (state.DPad.Left == ButtonState.Released && prevState.DPad.Left == ButtonState.Pressed || state.ThumbSticks.Left.X < -0.6f && prevState.ThumbSticks.Left.X > -0.6f) {
                    selectedButton--;
                    // Left from slot 0 wraps to slot 5.
                    if (selectedButton < 0) {
                        selectedButton = 5;
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    } else {
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    }
                    UpdateScreen();
                }
                if (state.DPad.Up == ButtonState.Released && prevState.DPad.Up == ButtonState.Pressed || state.ThumbSticks.Left.Y > 0.6f && prevState.ThumbSticks.Left.Y < 0.6f) {
                    selectedButton -= 3;
                    // Up wraps by adding six: from slot 1, 1 - 3 = -2, and -2 + 6 = 4.
                    if (selectedButton < 0) {
                        selectedButton += 6;
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    } else {
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    }
                    UpdateScreen();
                }
                if (state.DPad.Down == ButtonState.Released && prevState.DPad.Down == ButtonState.Pressed || state.ThumbSticks.Left.Y < -0.6f && prevState.ThumbSticks.Left.Y > -0.6f) {
                    selectedButton += 3;
                    // Down wraps by subtracting six: from slot 4, 4 + 3 = 7, and 7 - 6 = 1.
                    if (selectedButton > 5) {
                        selectedButton -= 6;
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    } else {
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    }
                    UpdateScreen();
                }

                // Scrap Item
                if (state.Buttons.A == ButtonState.Released) {
                    // On release of A, runs whatever is wired to the selected button's onClick,
                    // then redraws.
                    if (prevState.Buttons.A == ButtonState.Pressed) {
                        iSMenuButtons[selectedButton].onClick.Invoke();
                        UpdateScreen();
                    }
                }
                // Exit UI
                if (state.Buttons.RightShoulder == ButtonState.Released) {
                    if (prevState.Buttons.RightShoulder == ButtonState.Pressed) {
                        // Leaves this menu by switching the parent MenuSelection to its first
                        // list.
                        menuSelection.SelectList(menuSelection.menuLists[0]);
                    }
                }
            } else { // Do keyboard based inventory interaction if the controller is disabled
                // GetKeyDown already reports a key once per press, so no previous-state comparison
                // is needed; the moves and wraps match the gamepad branch.
                if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow)) {
                    selectedButton++;
                    if (selectedButton > 5) {
                        selectedButton = 0;
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    } else {
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    }
                    UpdateScreen();
                }
                if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow)) {
                    selectedButton--;
                    if (selectedButton < 0) {
                        selectedButton = 5;
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    } else {
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    }
                    UpdateScreen();
                }
                if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow)) {
                    selectedButton -= 3;
                    if (selectedButton < 0) {
                        selectedButton += 6;
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    } else {
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    }
                    UpdateScreen();
                }
                if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow)) {
                    selectedButton += 3;
                    if (selectedButton > 5) {
                        selectedButton -= 6;
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    } else {
                        iSMenuButtons[selectedButton].Select();

                        HighlightButton();
                    }
                    UpdateScreen();
                }

                // Scrap Item
                if (Input.GetKeyDown(KeyCode.Space)) {
                    // Space acts like A: it invokes the selected button's onClick and redraws.
                    iSMenuButtons[selectedButton].onClick.Invoke();
                    UpdateScreen();
                }
                // Exit UI
                if (Input.GetKeyDown(KeyCode.E) || Input.GetKeyDown(KeyCode.Q)) {
                    // E or Q exits the same way as the right shoulder button.
                    menuSelection.SelectList(menuSelection.menuLists[0]);
                }
            }
        }

        // Cleared after the input block, so input is skipped on exactly one frame.
        if (isFirstFrame) {
            isFirstFrame = false;
        }
    }

    /// <summary>
    /// Updates UI based on the Item objects in each storage slot
    /// </summary>
    public void UpdateScreen()
    {
        // Display items to menu
        int j = 0;
        // j walks the text list four at a time, so vault i writes texts 4*i to 4*i+3; for vault 2
        // those are 8 to 11.
        for(int i = 0; i < itemImages.Length; i++) {
            // An occupied vault shows the menu sprite and numbers from the Item component on its
            // stored object.
            if (vaults[i].itemInside) {
                itemImages[i].color = new Vector4(255f, 255f, 255f, 255f);
                itemImages[i].sprite = vaults[i].storedItem.GetComponent<Item>().menuImage;
                itemTexts[j].text = vaults[i].storedItem.GetComponent<Item>().common.ToString();
                itemTexts[j + 1].text = vaults[i].storedItem.GetComponent<Item>().uncommon.ToString();
                itemTexts[j + 2].text = vaults[i].storedItem.GetComponent<Item>().rare.ToString();
                itemTexts[j + 3].text = vaults[i].storedItem.GetComponent<Item>().value.ToString();
            } else {
                // An empty vault keeps its last sprite but draws it with zero alpha, and its four
                // texts become a dash.
                itemImages[i].color = new Vector4(0, 0, 0, 0);
                itemTexts[j].text = "-";
                itemTexts[j + 1].text = "-";
                itemTexts[j + 2].text = "-";
                itemTexts[j + 3].text = "-";
            }
            j += 4;
        }

        // Display Player resources
        player.UpdateResourceUI();
        // The player refreshes its own resource display first, then its common, uncommon and rare
        // counts are copied into this menu's three texts.
        resourceTexts[0].text = player.common.ToString();
        resourceTexts[1].text = player.uncommon.ToString();
        resourceTexts[2].text = player.rare.ToString();
    }

    #region Menu UI methods
    /// <summary>
    /// Restores the previously tinted button to its normal color, then tints the button at
    /// selectedButton with its highlighted color, so the tint moves with the selection.
    /// </summary>
    private void HighlightButton()
    {
        if(highlightedButton != null)
            highlightedButton.image.color = highlightedButton.colors.normalColor;
        highlightedButton = iSMenuButtons[selectedButton];
        highlightedButton.image.color = highlightedButton.colors.highlightedColor;
    }

    /// <summary>
    /// Gives each slot button the normal color block when its vault holds an item and the disabled
    /// block when it is empty; the loop uses the button count, so it needs one vault per button.
    /// </summary>
    private void DisableButtons()
    {
        for(int i = 0; i < iSMenuButtons.Length; i++) {
            if (vaults[i].itemInside) {
                iSMenuButtons[i].colors = normalButtonColors;
            } else {
                iSMenuButtons[i].colors = disabledButtonColors;
            }
        }
    }

    /// <summary>
    /// Scraps the selected vault's item, passing true to ScrapItem, only when that vault holds one;
    /// an empty slot just redraws.
    /// </summary>
    public void ScrapButton()
    {
        if (vaults[selectedButton].itemInside) {
            vaults[selectedButton].ScrapItem(true);
        }
        UpdateScreen();
    }
    #endregion

    /// <summary>
    /// Each time the menu becomes active, the selection returns to slot 0, that button is
    /// highlighted and the grid is redrawn from the current vault contents.
    /// </summary>
    private void OnEnable()
    {
        selectedButton = 0;
        iSMenuButtons[selectedButton].Select();
        HighlightButton();
        UpdateScreen();
    }
}
