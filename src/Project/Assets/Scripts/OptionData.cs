/*
 * Keeps the sound on/off setting and stores it in PlayerPrefs under one key as 0 or 1. Init sets
 * the default, Load restores any saved value, and Save writes the current value back.
 */
using System;
using UnityEngine;

/// <summary>
/// オプション情報
/// </summary>
public class OptionData
{
    private const string KEY_SOUND = "sound";

    private bool _isSoundOn;

    public OptionData()
    {
    }

    public bool isSoundOn
    {
        get
        {
            return _isSoundOn;
        }
        
        set
        {
            _isSoundOn = value;
        }
    }

    public void Init()
    {
        _isSoundOn = true;
    }

    public void Save()
    {
        PlayerPrefs.SetInt(KEY_SOUND, Convert.ToInt32(_isSoundOn));
    }

    /// <summary>
    /// Returns false and leaves the field unchanged when nothing was saved, so a caller can fall
    /// back to Init.
    /// </summary>
    public bool Load()
    {
        if (PlayerPrefs.HasKey(KEY_SOUND))
        {
            _isSoundOn = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_SOUND, 0));
            return true;
        }
        return false;
    }
}
