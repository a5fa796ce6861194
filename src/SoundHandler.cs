/*
 * Singleton that plays the game's FMOD sound events. On start it creates and starts the background
 * music. StartMatch creates the looping idle-and-moving engine instance, which ModifyMovingSounds
 * and BoostSound then drive through parameters, and StopMatch fades it out and releases it, so
 * those calls belong between StartMatch and StopMatch. Minion, UI and item sounds are
 * fire-and-forget one-shots. Carrying and lifting instances are owned by callers and passed in,
 * and this class only sets their toy-type parameters, their position and their start or stop
 * state.
 */
using FMOD.Studio;
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

public class SoundHandler : MonoBehaviour
{
    public static SoundHandler Instance;
    EventInstance idleAndMovingSounds;
    EventInstance carHornSound;
    EventInstance matchBGM;
    /// <summary>
    /// Mirrors the horn button state last passed to HonkHorn.
    /// </summary>
    public bool callSoundIsPlaying;
    public Soldier.ToyType calledToyType;
    /// <summary>
    /// This field and lifterType are scratch fields reused by CheckCarrierTypes and the lifting
    /// methods to hold the type of the toy currently being examined.
    /// </summary>
    Soldier.ToyType carrierType;
    Soldier.ToyType lifterType;
    private void Awake()
    {
        // The first SoundHandler to wake becomes Instance; any later one removes its own game
        // object, leaving the existing one in charge.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
        // Keeps the handler, and with it the background music instance, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }
    void Start()
    {
        matchBGM = FMODUnity.RuntimeManager.CreateInstance("event:/BGM/anttisinstrumentals+alittlethingy");
        matchBGM.start(); 
    }

    public void StartMatch()
    {
        idleAndMovingSounds = FMODUnity.RuntimeManager.CreateInstance("event:/PlayerSounds/IdleAndMoving");
        idleAndMovingSounds.start();
    }
    public void StopMatch()
    {
        idleAndMovingSounds.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        // Releasing after the fading stop frees the instance once it finishes; the next StartMatch
        // creates a fresh one.
        idleAndMovingSounds.release();
    }

    public void ModifyMovingSounds(int parameter)
    { 
        // The int is passed straight through as the FMOD parameter value, so callers choose the
        // range the event expects.
        idleAndMovingSounds.setParameterValue("Accelerate", parameter);
    }
    public void BoostSound(int parameter)
    {
        idleAndMovingSounds.setParameterValue("Boost", parameter);
    }

    public void HonkHorn(bool buttonPressed)
    {   
        // Pressing sets the horn event's "Button Pressed" parameter to 1 and releasing sets it to
        // 0; callSoundIsPlaying follows the same state.
        if (buttonPressed == true)
        {
            carHornSound.setParameterValue("Button Pressed", 1f);
            callSoundIsPlaying = true;
        }
        else
        {
            carHornSound.setParameterValue("Button Pressed", 0f);
            callSoundIsPlaying = false;
        }
    }

    public void PlayMinionEmergingSound(Soldier.ToyType emergingToy)
    {
        // Toy types other than these three play nothing.
        switch (emergingToy)
        {
            case Soldier.ToyType.Thief:
                RuntimeManager.PlayOneShot("event:/MinionSounds/ThiefSounds/ThiefEmerging");
                break;

            case Soldier.ToyType.Highwayman:
                RuntimeManager.PlayOneShot("event:/MinionSounds/HighwaymanSounds/HighwaymanEmerging");
                break;

            case Soldier.ToyType.Smuggler:
                RuntimeManager.PlayOneShot("event:/MinionSounds/SmugglerSounds/SmugglerEmerging");
                break;
        }
    }

    public void PlayMinionCalledSound(Collider collider, Soldier calledToy)
    {
        // callSoundPlayed is set after this check whatever the toy type, so each soldier plays its
        // called sound only once until that flag is set back to false; the sound is placed at the
        // collider's position.
        if (!calledToy.callSoundPlayed)
        {
            switch (calledToy.toyType)
            {
                case Soldier.ToyType.Thief:
                    RuntimeManager.PlayOneShot("event:/MinionSounds/ThiefSounds/ThiefCalled", collider.gameObject.transform.position);
                    print("thief called");
                    break;

                case Soldier.ToyType.Highwayman:
                    RuntimeManager.PlayOneShot("event:/MinionSounds/HighwaymanSounds/HighwaymanCalled", collider.gameObject.transform.position);
                    print("highwayman called");
                    break;

                case Soldier.ToyType.Smuggler:
                    RuntimeManager.PlayOneShot("event:/MinionSounds/SmugglerSounds/SmugglerCalled", collider.gameObject.transform.position);
                    break;
            }
        }
        calledToy.callSoundPlayed = true;   
    }
    public void PlaySwapToySound()
    {
        RuntimeManager.PlayOneShot("event:/UISounds/MinionSwitch");   
        print("swaptoysound");
    }

    public void PlayItemRetrivedSound()
    {
        RuntimeManager.PlayOneShot("event:/UISounds/ItemRetrieved");
    }
    public void PlayMinionDyingSound(Soldier.ToyType dyingToy, Vector3 dyingLocation)
    {
             switch (dyingToy)
             {
                case Soldier.ToyType.Thief:
                    RuntimeManager.PlayOneShot("event:/MinionSounds/ThiefSounds/ThiefDying", dyingLocation);
                    break;

                case Soldier.ToyType.Highwayman:
                    RuntimeManager.PlayOneShot("event:/MinionSounds/HighwaymanSounds/HighwaymanDying", dyingLocation);
                    break;

                case Soldier.ToyType.Smuggler:
                    RuntimeManager.PlayOneShot("event:/MinionSounds/SmugglerSounds/SmugglerDying", dyingLocation);
                    break;
             }
    }
    public void CheckCarrierTypes(List<GameObject> carriers, EventInstance CarryingSound)
    {    
        
        // All three flags are cleared first, so the result reflects only the carriers now in the
        // list, and an empty list leaves them all at 0. For carriers Thief, Thief and Smuggler the
        // result is Thief 1, Highwayman 0, Smuggler 1, because duplicates just set the same flag
        // again.
        CarryingSound.setParameterValue("Thief", 0);
        CarryingSound.setParameterValue("Highwayman", 0);
        CarryingSound.setParameterValue("Smuggler", 0);

        foreach (var carrier in carriers)
        {
            carrierType = carrier.GetComponent<Soldier>().toyType;

            switch (carrierType)
            {
                case Soldier.ToyType.Thief:
                    CarryingSound.setParameterValue("Thief", 1);
                    break;

                case Soldier.ToyType.Highwayman:
                    CarryingSound.setParameterValue("Highwayman", 1);
                    break;

                case Soldier.ToyType.Smuggler:
                    CarryingSound.setParameterValue("Smuggler", 1);
                    break;
            }
        }
    }
    public void CarryingSoundsStart(List<GameObject> initialCarriers, Item thisItem, EventInstance CarryingSound)
    { 
        // The instance is started only when the item is already marked as carried; otherwise no
        // parameter is set and nothing starts.
        if (thisItem.isCarried == true)
        {
            CheckCarrierTypes(initialCarriers, CarryingSound);
            CarryingSound.start();
            print("kantoääniä");
        }
    }

    public void UpdateCarryingSoundPosition(EventInstance CarryingSound, GameObject carriedItem)
    {
        // Called by the owner of the instance to keep the 3D sound on the carried item as it
        // moves.
        CarryingSound.set3DAttributes(RuntimeUtils.To3DAttributes(carriedItem));
    }
    public void CarryingSoundsStop(EventInstance CarryingSound)
    {
        CarryingSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void LiftingSoundsStart(EventInstance LiftingSound, List<GameObject> liftingToys, GameObject liftedItem)
    {
        // Unlike CheckCarrierTypes, no flag is cleared first, so flags already at 1 on this
        // instance stay on.
        LiftingSound.start();
        LiftingSound.set3DAttributes(RuntimeUtils.To3DAttributes(liftedItem));

        foreach (var lifter in liftingToys)
        {
            lifterType = lifter.GetComponent<Soldier>().toyType;

            switch (lifterType)
            {
                case Soldier.ToyType.Thief:
                    LiftingSound.setParameterValue("Thief", 1);
                    break;

                case Soldier.ToyType.Highwayman:
                    LiftingSound.setParameterValue("Highwayman", 1);
                    break;

                case Soldier.ToyType.Smuggler:
                    LiftingSound.setParameterValue("Smuggler", 1);
                    break;
            }
        }
    }

    public void ModifyLiftingSounds(EventInstance LiftingSound, List<GameObject> liftingToys, int lift, int heft)
    {
        //Extra soldiers must turn on lifting-parameter if their type is different than one of the already pumping types
        if (lift < heft && lift != 0)
        {
            LiftingSound.setParameterValue("Thief", 0);
            LiftingSound.setParameterValue("Highwayman", 0);
            LiftingSound.setParameterValue("Smuggler", 0);

            foreach (var lifter in liftingToys)
            {
                lifterType = lifter.GetComponent<Soldier>().toyType;

                switch (lifterType)
                {
                    case Soldier.ToyType.Thief:
                        LiftingSound.setParameterValue("Thief", 1);
                        break;

                    case Soldier.ToyType.Highwayman:
                        LiftingSound.setParameterValue("Highwayman", 1);
                        break;

                    case Soldier.ToyType.Smuggler:
                        LiftingSound.setParameterValue("Smuggler", 1);
                        break;
                }
            }
        }
        else
        {
            LiftingSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }
}
