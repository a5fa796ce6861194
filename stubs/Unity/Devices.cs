// Stand-in for XInputDotNetPure (no gamepad is connected) and for FMOD's studio API (an event
// instance keeps its state; nothing is heard, and one-shots are recorded).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XInputDotNetPure
{
    public enum PlayerIndex { One, Two, Three, Four }

    public enum ButtonState { Released, Pressed }

    public struct GamePadButtons
    {
        public ButtonState A, X, Y, LeftShoulder, RightShoulder, RightStick;
    }

    public struct GamePadDPad
    {
        public ButtonState Up, Down, Left, Right;
    }

    public struct GamePadTriggers
    {
        public float Left, Right;
    }

    public struct GamePadThumbSticks
    {
        public struct StickValue
        {
            public float X, Y;
        }

        public StickValue Left, Right;
    }

    public struct GamePadState
    {
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadTriggers Triggers;
        public GamePadThumbSticks ThumbSticks;
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex) => new GamePadState();
    }
}

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }

    public struct ATTRIBUTES_3D
    {
        public Vector3 position;
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public enum PLAYBACK_STATE { PLAYING, STOPPED }

    /// <summary>
    /// A handle: copies share one state. A handle never created, or released, does nothing.
    /// </summary>
    public struct EventInstance
    {
        internal class State
        {
            public string path;
            public bool playing, released;
            public Vector3 position;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        }

        internal State state;

        bool Valid => state != null && !state.released;

        RESULT Do(Action<State> action)
        {
            if (!Valid)
                return RESULT.ERR_INVALID_HANDLE;
            action(state);
            return RESULT.OK;
        }

        public RESULT start() => Do(s => s.playing = true);
        /// <summary>
        /// The mode is ignored and the instance stops at once. With ALLOWFADEOUT, FMOD passes
        /// through a stopping state before the instance reports stopped.
        /// </summary>
        public RESULT stop(STOP_MODE mode) => Do(s => s.playing = false);
        /// <summary>
        /// The handle becomes invalid at once here. FMOD keeps a released instance that is still
        /// playing, and its handle, until it stops.
        /// </summary>
        public RESULT release() => Do(s => s.released = true);
        public RESULT setParameterValue(string name, float value) => Do(s => s.parameters[name] = value);
        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => Do(s => s.position = attributes.position);

        public RESULT getParameterValue(string name, out float value)
        {
            float found = 0;
            // An unknown parameter gives 0 with OK in this stub, while FMOD returns an error
            // result for a parameter the event does not have.
            RESULT result = Do(s => s.parameters.TryGetValue(name, out found));
            value = found;
            return result;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE playbackState)
        {
            playbackState = Valid && state.playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return Valid ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }
}

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static readonly List<string> playedOneShots = new List<string>();

        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            return new FMOD.Studio.EventInstance { state = new FMOD.Studio.EventInstance.State { path = path } };
        }

        public static void PlayOneShot(string path, Vector3 position = default) => playedOneShots.Add(path);
    }

    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(GameObject go) => new FMOD.ATTRIBUTES_3D { position = go.transform.position };
    }
}

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : Attribute { }
}
