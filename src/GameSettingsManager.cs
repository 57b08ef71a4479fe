/*
 * Keeps the music, sound and mouse sensitivity settings in PlayerPrefs, using defaults until a key
 * has been saved. Each setter reports the change to analytics first and then writes through a
 * per-key cache to PlayerPrefs, saving to disk at once. Getters check PlayerPrefs.HasKey first,
 * then prefer the cached value over reading PlayerPrefs again.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSettingsManager
{
    #region Fields
    
    private const string MusicEnabledKey = "MusicEnabled";
    private const string SoundEnabledKey = "SoundEnabled";
    private const string MouseSensitivityKey = "MouseSensitivity";

    /// <summary>
    /// These are bounds for callers; the MouseSensitivity setter stores whatever value it receives.
    /// </summary>
    public readonly int MinimumMouseSensivity = 1;
    public readonly int MaximumMouseSensitivity = 10;

    private bool DefaultMusicEnabled = true;
    private bool DefaultSoundEnabled = true;
    private int DefaultMouseSensitivity = 5;

    /// <summary>
    /// The caches are filled only by saves, so until this instance saves a key, each read goes to
    /// PlayerPrefs.
    /// </summary>
    private Dictionary<string, bool> _cachedBooleans;
    private Dictionary<string, int> _cachedIntegers;

    #endregion

    #region Properties

    public bool MusicEnabled
    {
        // HasKey is checked first so a key that was never saved returns the default.
        get { return PlayerPrefs.HasKey(MusicEnabledKey) ? FetchBool(MusicEnabledKey) : DefaultMusicEnabled; }
        set
        {
            AnalyticsManager.Instance.NotifyMusicEnabledChanged(value);
            SaveBool(MusicEnabledKey, value);
        }
    }

    public bool SoundEnabled
    {
        get { return PlayerPrefs.HasKey(SoundEnabledKey) ? FetchBool(SoundEnabledKey) : DefaultSoundEnabled; }
        set
        {
            AnalyticsManager.Instance.NotifySoundEnabledChanged(value);
            SaveBool(SoundEnabledKey, value);
        }
    }

    public int MouseSensitivity
    {
        get { return PlayerPrefs.HasKey(MouseSensitivityKey) ? FetchInt(MouseSensitivityKey) : DefaultMouseSensitivity; }
        set
        {
            // The getter is read before the save, so analytics receives the old value and the new
            // one.
            AnalyticsManager.Instance.NotifySensivityChanged(MouseSensitivity, value);
            SaveInt(MouseSensitivityKey, value);
        }
    }

    #endregion

    #region Ctor

    public GameSettingsManager()
    {
        _cachedBooleans = new Dictionary<string, bool>();
        _cachedIntegers = new Dictionary<string, int>();
    }

    #endregion

    #region Private Methods

    private bool FetchBool(string key)
    {
        return _cachedBooleans.ContainsKey(key) 
            ? _cachedBooleans[key] 
            : IntToBool(PlayerPrefs.GetInt(key));
    }
    
    private void SaveBool(string key, bool value)
    {
        _cachedBooleans[key] = value;
        // Booleans are stored as ints, 1 for true and 0 for false.
        PlayerPrefs.SetInt(key, BoolToInt(value));
        // Flushes to disk on every change instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    private int FetchInt(string key)
    {
        return _cachedIntegers.ContainsKey(key) 
            ? _cachedIntegers[key] 
            : PlayerPrefs.GetInt(key);
    }

    private void SaveInt(string key, int value)
    {
        _cachedIntegers[key] = value;
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    private int BoolToInt(bool b)
    {
        return b ? 1 : 0;
    }

    private bool IntToBool(int i)
    {
        // Only an exact 1 reads back as true; any other stored int is false.
        return i == 1;
    }

    #endregion
}
