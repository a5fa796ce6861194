using UnityEngine;

/// <summary>
/// Reports whether gamepad input is supported by checking the running platform against a fixed list
/// of three platforms.
/// </summary>
public static class XEnviroment {
    private static readonly RuntimePlatform[] supportedPlatforms = new[] {
        RuntimePlatform.WindowsPlayer,
        RuntimePlatform.WindowsEditor,
        RuntimePlatform.XboxOne
    };

    static bool? gamePadSupport = null;
    public static bool GamePadSupported {
        get {
            // The answer is worked out on first read and cached, so later reads skip the loop.
            if ( !gamePadSupport.HasValue ) {
                foreach ( var rp in supportedPlatforms ) {
                    if ( Application.platform == rp ) {
                        gamePadSupport = true;
                    }
                }
                if ( !gamePadSupport.HasValue ) {
                    gamePadSupport = false;
                }
            }
            return gamePadSupport.Value;
        }
    }
}
