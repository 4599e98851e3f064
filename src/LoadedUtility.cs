/*
 * Holds the settings of a Lua-scripted utility: cooldown, timing, ammo, per-language descriptions
 * and six GUI textures read from disk or from Unity Resources. loadUtility runs the script's load
 * function, which can set these values. getNewInstance then copies them onto a Utility and calls
 * the script's new function, returning the Lua table it yields or null. Most setters log bad input
 * instead of throwing, so a broken script leaves defaults or earlier values in place.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

public class LoadedUtility : LoadedLuaComponent
{
    /// <summary>
    /// Folder prefix that image names are appended to, always ending in a slash; without the data
    /// path prefix for built-in utilities.
    /// </summary>
    private string m_directory;
    /// <summary>
    /// Description text keyed by the language name that PickedLanguage.ToString() produces; null
    /// until setDescriptions receives a table.
    /// </summary>
    private Dictionary<string, string> descriptions;
    /// <summary>
    /// Defaults that stay in force unless the setters below receive positive values.
    /// </summary>
    private int m_maxAmmo = 1;
    private float m_reloadTime = 8;

    /// <summary>
    /// For a name such as "Dash" the folder is Application.dataPath + "/Utilities/Dash/".
    /// </summary>
    public LoadedUtility(string a_name) : base(a_name)
    {
        m_directory = Application.dataPath + "/Utilities/" + a_name + "/";
        m_componentName = a_name;
    }

    public LoadedUtility(string a_name, bool a_nnUtility) : base(a_name, a_nnUtility)
    {
        // A true flag gives a path relative to the project, in the form Resources.Load takes in
        // loadImage.
        if (a_nnUtility)
            m_directory = "LuaComponents/Utilities/" + a_name + "/";
        else
            m_directory = Application.dataPath + "/Utilities/" + a_name + "/";
        m_componentName = a_name;
    }

    public float Cooldown { get; set; }
    public bool Automatic { get; set; }
    public float ChargeTime { get; set; }
    public float Delay { get; set; }
    public string UtilityName { get; set; }

    public Texture2D UiPicture { get; private set; }
    public Texture2D BgPicture { get; private set; }
    public Texture2D RampPicture { get; private set; }
    public Texture2D AmmoUi { get; private set; }
    public Texture2D AmmoBg { get; private set; }
    public Texture2D AmmoRamp { get; private set; }

    public LuaTable getNewInstance(Utility a_utility)
    {
        // Stats and textures are copied before the Lua new function runs, so new already sees the
        // cooldown, ammo and pictures; with no new function, null is returned after the copy.
        setUtilityStats(a_utility);
        try
        {
            if (m_newFunc != null)
                return getNewLuaTable(a_utility);
        }
        catch (InvalidCastException e)
        {
            Debug.Log("Error casting results of \"new\" in the utility \"" + a_utility.getLuaFileName() + "\" to a LuaTable, is the return value correct?");
            Debug.Log(e.Message);
        }
        catch(LuaException e)
        {
            LuaVM.printLuaError("LoadedUtility::getNewInstance(" + a_utility + ")", e, false);
        }
        return null;
    }

    public LuaTable getNewLuaTable(Utility a_utility)
    {
        if(m_newFunc != null)
            try
            {
                // Only the first return value is used; an empty or non-table result throws, is
                // logged against the utility and yields null.
                return (LuaTable) m_newFunc.Call(a_utility)[0];
            } catch (Exception e)
            {
                Debug.LogError("Error while calling new in " + m_luaFileName, a_utility);
                Debug.LogException(e, a_utility);
            }
        return null;
    }

    /// <summary>
    /// Private helper function to update the utilitys stats from the lua file
    /// </summary>
    private void setUtilityStats(Utility a_utility)
    {
        a_utility.setCooldown(Cooldown);
        a_utility.setIsAutomatic(Automatic);
        a_utility.setChargeTime(ChargeTime);
        a_utility.setDelay(Delay);
        a_utility.setMaxAmmo(m_maxAmmo);
        // Current ammo starts equal to the maximum, so each new instance begins fully loaded.
        a_utility.setCurrentAmmo(m_maxAmmo);
        a_utility.setReloadTime(m_reloadTime);
        a_utility.setName(m_componentName);
        a_utility.m_uiPicture = UiPicture;
        a_utility.m_bgPicture = BgPicture;
        a_utility.m_rampPicture = RampPicture;
        a_utility.m_ammoBg = AmmoBg;
        a_utility.m_ammoRamp = AmmoRamp;
        a_utility.m_ammoUi = AmmoUi;
    }

    #region Lua Functions

    public void loadUtility()
    {
        // A missing load function is only logged; all stats and pictures then keep their defaults.
        if(m_loadFunc == null)
        {
            Debug.Log(m_componentName + " has no load function.");
            return;
        }
        try
        {
            // Errors from the script are logged and swallowed, so values set before the failure
            // remain.
            m_loadFunc.Call();
        }
        catch(Exception e)
        {
            Debug.LogError("Error while loading " + m_luaFileName);
            Debug.LogException(e);
        }
    }

    public int MaxAmmo
    {
        get { return m_maxAmmo; }
        set
        {
            // Zero or negative values are rejected with a log message and the old value kept, so
            // MaxAmmo = 0 on a fresh utility leaves 1.
            if (value > 0)
                m_maxAmmo = value;
            else
                Debug.Log("MaxAmmo must be positive.");
        }
    }

    public float ReloadTime
    {
        get { return m_reloadTime; }
        set
        {
            // Same rule as MaxAmmo: ReloadTime = 0 on a fresh utility leaves 8.
            if (value > 0)
                m_reloadTime = value;
            else
                Debug.Log("ReloadTime must be positive.");
        }
    }

    public void setUiPicture(string a_path)
    {
        try
        {
            // If loadImage throws, UiPicture keeps its previous value; isolated storage errors are
            // dropped silently and other errors log only their message.
            UiPicture = loadImage(a_path);
        }
        catch (System.IO.FileNotFoundException)
        {
            Debug.Log(m_luaFileName + "::setUiPicture(" + a_path + ") UI Picture File not found!");
        }
        catch (System.IO.IsolatedStorage.IsolatedStorageException)
        {
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    public void setBgPicture(string a_path)
    {
        try
        {
            // Same handling as setUiPicture, except that unexpected errors are logged with
            // LogException.
            BgPicture = loadImage(a_path);
        }
        catch (System.IO.FileNotFoundException)
        {
            Debug.Log(m_luaFileName + "::setBgPicture(" + a_path + ") BG Picture File not found!");
        }
        catch (System.IO.IsolatedStorage.IsolatedStorageException)
        {
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void setRampPicture(string a_path)
    {
        try
        {
            RampPicture = loadImage(a_path);
        }
        catch (System.IO.FileNotFoundException)
        {
            Debug.Log(m_luaFileName + "::setRampPicture(" + a_path + ") Ramp Picture File not found!");
        }
        catch (System.IO.IsolatedStorage.IsolatedStorageException)
        {
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void setAmmoUi(string a_path)
    {
        try
        {
            AmmoUi = loadImage(a_path);
        }
        catch (System.IO.FileNotFoundException)
        {
            Debug.Log(m_luaFileName + "::setAmmoUi(" + a_path + ") UI Picture File not found!");
        }
        catch (System.IO.IsolatedStorage.IsolatedStorageException)
        {
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    
    public void setAmmoBg(string a_path)
    {
        try
        {
            AmmoBg = loadImage(a_path);
        }
        catch (System.IO.FileNotFoundException)
        {
            Debug.Log(m_luaFileName + "::setAmmoBg(" + a_path + ") BG Picture File not found!");
        }
        catch (System.IO.IsolatedStorage.IsolatedStorageException)
        {
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void setAmmoRamp(string a_path)
    {
        // Unlike the other picture setters, any exception from loadImage reaches the caller.
        AmmoRamp = loadImage(a_path);
    }

    #endregion

    #region GUI Pictures

    /// <summary>
    /// Returns the pictute of the given ID
    /// </summary>
    public Texture2D getPicture(LoadedWeapon.GUIPictures picID)
    {
        // The enum belongs to LoadedWeapon; a value outside the six listed cases throws
        // NotImplementedException.
        switch (picID)
        {
            case LoadedWeapon.GUIPictures.UIPicture:
                return UiPicture;
            case LoadedWeapon.GUIPictures.BGPicture:
                return BgPicture;
            case LoadedWeapon.GUIPictures.RampPicture:
                return RampPicture;
            case LoadedWeapon.GUIPictures.AmmoUI:
                return AmmoUi;
            case LoadedWeapon.GUIPictures.AmmoBG:
                return AmmoBg;
            case LoadedWeapon.GUIPictures.AmmoRamp:
                return AmmoRamp;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// sets the texture of the given ID to the given pixel array;
    /// </summary>
    public void setPicture(LoadedWeapon.GUIPictures picID, byte[] a_pixelArray)
    {
        // LoadImage decodes the encoded image bytes and resizes the 0x0 texture to the image's
        // size.
        Texture2D texture = new Texture2D(0, 0);
        texture.LoadImage(a_pixelArray);
        texture.Apply();
        switch (picID)
        {
            case LoadedWeapon.GUIPictures.UIPicture:
                UiPicture = texture;
                break;
            case LoadedWeapon.GUIPictures.BGPicture:
                BgPicture = texture;
                break;
            case LoadedWeapon.GUIPictures.RampPicture:
                RampPicture = texture;
                break;
            case LoadedWeapon.GUIPictures.AmmoUI:
                AmmoUi = texture;
                break;
            case LoadedWeapon.GUIPictures.AmmoBG:
                AmmoBg = texture;
                break;
            case LoadedWeapon.GUIPictures.AmmoRamp:
                AmmoRamp = texture;
                break;
        }
    }

    #endregion

    #region Tooltip

    // lua function to show the correct description
    public string getDescription()
    {
        // Returns null when no descriptions were set, no LanguageManager exists, or the picked
        // language has no entry; no other language is tried.
        if(descriptions != null && LanguageManager.Instance != null)
        {
            string text;
            if(descriptions.TryGetValue(LanguageManager.Instance.PickedLanguage.ToString(), out text))
            {
                return text;
            }
        }

        return null;
    }

    public void setDescriptions(LuaTable descriptionTable)
    {
        if(descriptionTable == null)
        {
            descriptions = null;
            return;
        }

        // A new dictionary replaces the old one, so languages absent from the new table are
        // dropped.
        descriptions = new Dictionary<string, string>();
        foreach(KeyValuePair<string, string> t in CollHelper.pairs<string, string>(descriptionTable))
        {
            descriptions.Add(t.Key, t.Value);
        }
    }

    #endregion

    /// <summary>
    /// Private helper function that loads the utility GUI textures for our uihandler
    /// </summary>
    private Texture2D loadImage(string a_filename)
    {
        if(NightNodeComponent)
        {
            // Resources.Load takes a path without extension, and everything after the first dot is
            // cut: "icon.png" becomes m_directory + "icon", and "ui.icon.png" becomes m_directory
            // + "ui".
            return Resources.Load<Texture2D>(m_directory + a_filename.Split('.')[0]);
        }
        else
        {
            Texture2D texture = new Texture2D(0, 0);
            try
            {
                // The full filename is read from disk and decoded into the texture. A missing file
                // is logged and the empty 0x0 texture is still returned. Other IO errors, such as
                // a missing directory, reach the caller.
                texture.LoadImage(System.IO.File.ReadAllBytes(m_directory + a_filename));
                if (texture == null)
                    throw new System.IO.FileNotFoundException();
            }
            catch (System.IO.FileNotFoundException)
            {
                Debug.Log(m_luaFileName + "::loadImage(" + a_filename + ") Picture File not found!");
            }
            return texture;
        }

    }
}
