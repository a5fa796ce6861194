/*
 * Drives a running networked match through the Harness helpers and checks the heads-up display. It
 * covers the minimap layer and colour that markers and icons get, whether the minimap canvas
 * survives being toggled, how the boost flash and the base marker alpha change over time and
 * distance, and which characters the digit input validator accepts. Each test sets up its own
 * game, pushes input or wire messages, advances frames, and then reads component state directly.
 */
using TMPro;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// Minimap icons, distance fading and the digit validator.
/// </summary>
public class HudTests
{
    [Fact]
    public void Minimap_ToyMarkersAndPlayerIconsTakeTheirPlayersIndex()
    {
        // A remote toy for player 1 arrives as a wire message, while player 2's own toy is spawned
        // through the aim, so both kinds of marker exist at once and can be compared.
        var wire = Playing(2, 1, 2);
        var remoteToy = new MinionBundle(1, 1);
        remoteToy.AddMinion(0, 0, Player(1).transform.position);
        wire.Receive(remoteToy.GetJson());
        var own = Player(2);
        var ownToy = ToyTests.SpawnToy(own, own.transform.position + new Vector3(5, 0, 0));
        Frames(3);

        Assert.Equal(14, GameObject.Find("SoldierEnemy: 0").transform.Find("Minimap Marker").gameObject.layer);
        Assert.Equal(15, ownToy.transform.Find("Minimap Marker").gameObject.layer);
        Assert.Equal(new Color32(0, 0, 50, 255), own.transform.Find("Minimap Icon").GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void MinimapCanvas_CanBeHiddenAndShownAgain()
    {
        Playing(1, 1, 2);
        var canvas = Object.FindObjectOfType<AttachToCamera>().gameObject;

        // Deactivating and then reactivating the canvas must log no exception, and afterwards the
        // canvas must still have no parent.
        string log = Console(() =>
        {
            canvas.SetActive(false);
            canvas.SetActive(true);
            Frames(1);
        });

        Assert.DoesNotContain("Exception", log);
        Assert.Null(canvas.transform.parent);
    }

    [Fact]
    public void BoostFlash_FadesInWhenTheBoostIsReadyAgain()
    {
        // Player 2 boosts from its base along a lane that the neutral enemies do not block.
        Playing(2, 1, 2);
        var own = Player(2);
        var flash = own.GetComponentInChildren<flashScript>();
        Press(KeyCode.Space);
        // Waits at most 300 frames for the flash component to turn on, so a boost that never
        // becomes ready ends the loop instead of hanging. Six more frames then let the fade-in get
        // partway, to an alpha between 0.3 and 0.5.
        for (int i = 0; i < 300 && !flash.enabled; i++)
            Frames(1);

        Frames(6);

        Assert.InRange(flash.GetComponent<MeshRenderer>().material.color.a, 0.3f, 0.5f);
    }

    [Fact]
    public void BaseMarker_FadesWithThePlayersDistance()
    {
        Playing(1, 1, 2);
        var own = Player(1);
        var marker = own.GetComponent<Player>().playerBase.transform.Find("Base Marker").GetComponent<SpriteRenderer>();

        own.transform.position = marker.transform.position + new Vector3(0, -10, 0);
        Frames(1);
        Assert.Equal(1, marker.color.a);
        own.transform.position = marker.transform.position + new Vector3(35, 0, 0);
        Frames(1);
        // The marker's alpha is 1 at 10 units from the base, 0.5 at 35 units (checked to three
        // decimals) and 0 at 70 units.
        Assert.Equal(0.5f, marker.color.a, 3);
        own.transform.position = marker.transform.position + new Vector3(70, 0, 0);
        Frames(1);
        Assert.Equal(0, marker.color.a);
    }

    [Fact]
    public void DigitValidator_PassesDigitsAndRefusesTheRest()
    {
        var validator = new TMP_DigitValidator();
        string text = "12";
        int pos = 2;

        // A digit comes back unchanged and the caret moves one place past it, from 2 to 3.
        Assert.Equal('7', validator.Validate(ref text, ref pos, '7'));
        Assert.Equal(3, pos);
        // Non-digits such as a minus sign or a letter return char zero, which rejects them, and
        // they leave the caret where it was.
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, '-'));
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, 'a'));
        Assert.Equal(3, pos);
    }
}
