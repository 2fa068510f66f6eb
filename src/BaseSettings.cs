using System;

/// <summary>
/// The base of the game's settings classes, which are filled from remote JSON.
/// </summary>
[Serializable]
public abstract class BaseSettings {
}
