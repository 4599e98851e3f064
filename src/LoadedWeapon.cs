/*
 * Collects a weapon's attributes and GUI textures and transfers them onto Weapon components. The
 * constructors fill in defaults and choose the asset directory. Property and picture setters then
 * overwrite those values, and loadWeapon calls the Lua load function held in m_loadFunc.
 * getNewInstance copies whatever the properties hold at that moment onto a given Weapon through
 * setWeaponStats, assigns the prefab, and calls the Lua new function to get the instance's
 * LuaTable. Setters must therefore run before getNewInstance for their values to be applied to
 * that Weapon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using UnityEngine;

/// <summary>
/// This is a wrapper for parsing weapon data which then is able to create Weapon components with
/// attributes that differ from defaults
/// </summary>
public class LoadedWeapon : LoadedLuaComponent
{
    /// <summary>
    /// Keys for getPicture and setPicture, one for each Texture2D property below.
    /// </summary>
    public enum GUIPictures
    {
        UIPicture,
        BGPicture,
        RampPicture,
        AmmoUI,
        AmmoBG,
        AmmoRamp
    }

    /// <summary>
    /// NotSet stays in place until the WeaponType setter parses a matching name; only HitScan
    /// changes how StatsRange is computed.
    /// </summary>
    public enum WeaponTypes
    {
        Projectile,
        HitScan,
        Melee,
        NotSet
    }

    /// <summary>
    /// Prefix added to names by getPreloadedWeapon and preloadWeapon, e.g. "Pistol" becomes
    /// "Prefabs/Weapons/Pistol".
    /// </summary>
    public const string PREFAB_PATH = "Prefabs/Weapons/";
    private string m_projectile;
    private string m_prefabName;
    /// <summary>
    /// Stored in radians: the Spread property converts from degrees on set but returns radians on
    /// get, so setting 90 reads back as about 1.5708.
    /// </summary>
    private float m_spreadAsRad;
    private readonly string m_directory;
    private WeaponTypes m_weaponType = WeaponTypes.NotSet;
    /// <summary>
    /// Copied straight onto the Weapon's m_projectileCreationDistance field; the property setter
    /// rejects infinite and NaN values.
    /// </summary>
    private float m_projectileCreationDistance = 0.8f;
    /// <summary>
    /// A negative value marks each of these three stats as unset, so its getter returns a derived
    /// value instead.
    /// </summary>
    private float m_statsFireRate = -1.0f;
    private float m_statsRange = -1.0f;
    private float m_statsAmmo = -1.0f;

    public LoadedWeapon(string a_name) : base(a_name)
    {
        // Defaults are applied first, so any attribute that is never set later keeps these values.
        setDefaultValues();
        // Without the flag, the directory is the weapon's folder under the application data path.
        m_directory = Application.dataPath + "/Weapons/" + a_name + "/";
        m_componentName = a_name;
        m_prefabName = a_name;
    }

    public LoadedWeapon(string a_name, bool a_nnWeapon) : base(a_name, a_nnWeapon)
    {
        setDefaultValues();
        // A relative path suits the Resources.Load branch of loadImage, while the absolute one
        // suits its File.ReadAllBytes branch.
        if (a_nnWeapon)
            m_directory = "LuaComponents/Weapons/" + a_name + "/";
        else
            m_directory = Application.dataPath + "/Weapons/" + a_name + "/";
        m_componentName = a_name;
        m_prefabName = a_name;
    }

    public float Cooldown { get; set; }
    public float InitialVelocity { get; set; }
    public float Accuracy { get; set; }
    public bool Automatic { get; set; }
    public float ChargeTime { get; set; }
    public float HitScanLength { get; set; }
    public float HitScanAccuracy { get; set; }
    public float Delay { get; set; }
    public string WeaponName { get; set; }
    /// <summary>
    /// Starts as the weapon name; setting it to null or empty makes getNewInstance skip
    /// setWeaponPrefab.
    /// </summary>
    public string PrefabName { get { return m_prefabName; } set { m_prefabName = value; } }
    public int MaxAmmo { get; set; }
    public int StartAmmo { get; set; }
    public float CoreRefill { get; set; }
    public float TimeRefill { get; set; }
    public int AmmoPerShot { get; set; }
    public float ReloadTime { get; set; }
    public float StatsDamage { get; set; }
    public int ProjectilesPerShot { get; set; }
    public float VelocitySpread { get; set; }
    public float SpreadAccuracy { get; set; }
    public float PositionSpread { get; set; }

    /// <summary>
    /// Changed only by the set*Picture methods and setPicture. They stay null when never set or
    /// when loading failed, and null values are still passed on to the Weapon.
    /// </summary>
    public Texture2D UiPicture { get; private set; }
    public Texture2D BgPicture { get; private set; }
    public Texture2D RampPicture { get; private set; }
    public Texture2D AmmoUi { get; private set; }
    public Texture2D AmmoBg { get; private set; }
    public Texture2D AmmoRamp { get; private set; }

    private void setDefaultValues()
    {
        Cooldown = 0.0f;
        InitialVelocity = 0.0f;
        Accuracy = 1.0f;
        Automatic = false;
        ChargeTime = 0.0f;
        // Applied only to HitScanWeapon instances, and also used as the StatsRange fallback for
        // hit-scan weapons.
        HitScanLength = 1000f;
        HitScanAccuracy = 0.0f;
        Delay = 0.0f;
        // StartAmmo also feeds StatsAmmo when no explicit ammo stat is set.
        StartAmmo = 10;
        MaxAmmo = 10;
        CoreRefill = 5.0f;
        TimeRefill = 5.0f;
        AmmoPerShot = 1;
        ReloadTime = 3.0f;
        ProjectilesPerShot = 1;
        // Spread, VelocitySpread, PositionSpread, InitialVelocity and StatsDamage are not set here
        // and stay at zero.
        SpreadAccuracy = 1.0f;
    }

    /// <summary>
    /// Creates a new instance of the loaded weapon.
    /// </summary>
    /// <param name="a_weapon">The weapon script to be used when creating the instance</param>
    public LuaTable getNewInstance(Weapon a_weapon)
    {
        // Stats are copied first, so the Weapon already holds them when the Lua new function
        // receives it.
        setWeaponStats(a_weapon);
        if (!string.IsNullOrEmpty(m_prefabName))
        {
            a_weapon.setWeaponPrefab(m_prefabName);
        }

        // Only cast failures and LuaExceptions are caught; any other exception reaches the caller.
        // After a caught error, or when there is no new function, the result is null.
        try
        {
            if (m_newFunc != null)
                return getNewLuaTable(a_weapon);
        }
        catch (InvalidCastException e)
        {
            Debug.Log("Error casting results of \"new\" in the weapon \"" + a_weapon.getLuaFileName() + "\" to a LuaTable, is the return value correct?");
            Debug.Log(e.Message);
        }
        catch (LuaException e)
        {
            LuaVM.printLuaError("LoadedWeapon::getNewInstance(" + a_weapon + ")", e, false);
        }
        return null;
    }

    public LuaTable getNewLuaTable(Weapon a_weapon)
    {
        if(m_newFunc != null)
        {
            // The first value returned by the Lua new function, called with the Weapon, is cast to
            // LuaTable; a value of another type throws InvalidCastException, which getNewInstance
            // catches.
            return (LuaTable) m_newFunc.Call(a_weapon)[0];
        }
        return null;
    }

    /// <summary>
    /// Private helper function to update the weapons stats from the lua file
    /// </summary>
    private void setWeaponStats(Weapon a_weapon)
    {
        // A missing projectile is only logged; all other stats are still applied.
        if (string.IsNullOrEmpty(m_projectile))
        {
            Debug.Log("Loaded Weapon " + m_componentName + " has no projectile");
        }
        else
        {
            a_weapon.setWeaponProjectile(m_projectile);
        }
        a_weapon.setCooldown(Cooldown);
        a_weapon.setAccuracy(Accuracy);
        a_weapon.setIsAutomatic(Automatic);
        a_weapon.setChargeTime(ChargeTime);
        a_weapon.setDelay(Delay);
        a_weapon.setMaxAmmo(MaxAmmo);
        a_weapon.setCurrentAmmo(StartAmmo);
        a_weapon.setProjectilesPerShot(ProjectilesPerShot);
        // Spread is passed in radians, as stored by the Spread property.
        a_weapon.setSpread(Spread);
        a_weapon.setSpreadAccuracy(SpreadAccuracy);
        a_weapon.setPositionSpread(PositionSpread);
        // Refill values are stored as floats but rounded here, e.g. 5.4 becomes 5 and 5.6 becomes
        // 6.
        a_weapon.setAmmoTimeRefill(Mathf.RoundToInt(TimeRefill));
        a_weapon.setAmmoCoreRefill(Mathf.RoundToInt(CoreRefill));
        a_weapon.setAmmoPerShot(AmmoPerShot);
        a_weapon.setReloadTime(ReloadTime);
        // Each new instance starts with a fixed 0.5 remaining cooldown rather than the configured
        // Cooldown.
        a_weapon.setRemainingCooldown(0.5f);
        a_weapon.name = m_componentName;
        a_weapon.m_projectileCreationDistance = m_projectileCreationDistance;
        a_weapon.setUiPicture(UiPicture);
        a_weapon.setBackgroundPicture(BgPicture);
        a_weapon.setRampPicture(RampPicture);
        a_weapon.setAmmoUi(AmmoUi);
        a_weapon.setAmmoBg(AmmoBg);
        a_weapon.setAmmoRamp(AmmoRamp);
        // Type-specific stats go only to the matching subclass; a Weapon that is neither subclass
        // receives none of these four values.
        if (a_weapon is HitScanWeapon)
        {
            ((HitScanWeapon)a_weapon).setHitScanLength(HitScanLength);
            ((HitScanWeapon)a_weapon).setHitScanAccuracy(HitScanAccuracy);
        }
        else if (a_weapon is ProjectileWeapon)
        {
            ((ProjectileWeapon)a_weapon).setInitialVelocity(InitialVelocity);
            ((ProjectileWeapon)a_weapon).setVelocitySpread(VelocitySpread);
        }
    }

    #region Lua Functions

    public void loadWeapon()
    {
        // A missing load function is logged and skipped rather than treated as an error.
        if(m_loadFunc == null)
        {
            Debug.Log(m_componentName + " has no load function.");
            return;
        }
        try
        {
            // Any exception from the Lua call is logged with its details and swallowed, so the
            // caller gets no signal that loading failed.
            m_loadFunc.Call();
        }
        catch (Exception e)
        {
            Debug.Log("Failed to load weapon " + m_componentName);
            Debug.LogException(e);
        }
    }

    #endregion

    #region AttributeSetting

    /// <summary>
    /// Sets the projectile of that weapon.
    /// </summary>
    public string Projectile
    {
        get { return m_projectile; }
        // An empty string is stored as null, so setWeaponStats treats it the same as no
        // projectile.
        set { m_projectile = value == string.Empty ? null : value; }
    }

    /// <summary>
    /// Sets the projectile creation distance of that weapon (how far in front of it you allow the projectile to be created).
    /// </summary>
    public float ProjectileCreationDistance
    {
        get { return m_projectileCreationDistance; }
        set
        {
            if (float.IsInfinity(value))
                throw new ArgumentException("projectileCreationDistance cannot be infinite, was " + value);
            if (float.IsNaN(value))
                throw new ArgumentException("projectileCreationDistance must be a number (was NaN)");
            m_projectileCreationDistance = value;
        }
    }
    public string WeaponType
    {
        get { return m_weaponType.ToString(); }
        set
        {
            try
            {
                // Enum.Parse here is case-sensitive and also accepts numeric strings, e.g. "1"
                // maps to HitScan. A null value raises ArgumentNullException, which the
                // ArgumentException handler catches. On any failure the previous type is kept and
                // only a log entry is written.
                this.m_weaponType = (WeaponTypes) Enum.Parse(typeof(WeaponTypes), value);
            }
            catch (ArgumentException)
            {
                Debug.Log("Invalid argument as weapon type: " + value);
            }
            catch (InvalidCastException)
            {
                Debug.Log("Could not cast result of parsing to WeaponTypes: " + value);
            }
            catch(Exception e)
            {
                Debug.Log(e);
            }
        }
    }
    public float StatsFireRate
    {
        // With no explicit fire rate, the rate is derived as 10 divided by Cooldown, e.g. a
        // Cooldown of 0.5 gives 20.
        get { return m_statsFireRate < 0 ? 10/this.Cooldown : m_statsFireRate; }
        set { m_statsFireRate = value; }
    }
    public float StatsRange
    {
        get
        {
            // Falls back to HitScanLength only for hit-scan weapons; any other type with no
            // explicit range returns the stored negative value, -1 by default.
            return m_statsRange < 0 && m_weaponType == WeaponTypes.HitScan ? 
                       this.HitScanLength : m_statsRange;
        }

        set { m_statsRange = value; }
    }
    public float StatsAmmo
    {
        // Falls back to StartAmmo, which is 10 with the defaults.
        get { return m_statsAmmo < 0 ? StartAmmo : m_statsAmmo; }
        set { m_statsAmmo = value; }
    }

    /// <summary>
    /// Sets the spread as degrees, value stored as radians
    /// </summary>
    public float Spread
    {
        get { return m_spreadAsRad; }
        set { m_spreadAsRad = value * Mathf.Deg2Rad; }
    }

    #endregion

    #region GUIPicures

    /// <summary>
    /// Sets the texture to the UI Picture.
    /// The texture is loaded from a-path.
    /// </summary>
    public void setUiPicture(string a_path)
    {
        try
        {
            // A missing file is logged and an IsolatedStorageException is ignored; in both cases
            // the previous texture is kept. Other exceptions propagate.
            UiPicture = loadImage(a_path);
        }
        catch (FileNotFoundException)
        {
            Debug.Log("LoadedWeapon::setUiPicture(" + a_path + ") UI Picture File not found!");
        }
        catch (IsolatedStorageException)
        {
        }
    }

    /// <summary>
    /// The Texture2D overloads assign directly, null included, without loading anything.
    /// </summary>
    public void setUiPicture(Texture2D a_texture)
    {
        UiPicture = a_texture;
    }

    /// <summary>
    /// Sets the texture to the BG Picture.
    /// The texture is loaded from a-path.
    /// </summary>
    public void setBgPicture(string a_path)
    {
        try
        {
            BgPicture = loadImage(a_path);
        }
        catch (FileNotFoundException)
        {
            Debug.Log("LoadedWeapon::setBgPicture(" + a_path + ") BG Picture File not found!");
        }
        catch (IsolatedStorageException)
        {
        }
    }

    public void setBgPicture(Texture2D a_texture)
    {
        BgPicture = a_texture;
    }

    public void setRampPicture(Texture2D a_texture)
    {
        RampPicture = a_texture;
    }

    /// <summary>
    /// Same handling as setUiPicture: a missing file is logged, storage errors are ignored, and the
    /// old texture stays on failure.
    /// </summary>
    public void setRampPicture(string a_path)
    {
        try
        {
            RampPicture = loadImage(a_path);
        }
        catch (FileNotFoundException)
        {
            Debug.Log("LoadedWeapon::setRampPicture(" + a_path + ") Ramp Picture File not found!");
        }
        catch (IsolatedStorageException)
        {
        }
    }

    public void setAmmoUi(Texture2D a_texture)
    {
        AmmoUi = a_texture;
    }

    /// <summary>
    /// Loads through loadImage, so the path is relative to m_directory.
    /// </summary>
    public void setAmmoUi(string a_path)
    {
        try
        {
            AmmoUi = loadImage(a_path);
        }
        catch (FileNotFoundException)
        {
            Debug.Log("LoadedWeapon::setAmmoUi(" + a_path + ") Ammo Ui File not found!");
        }
        catch (IsolatedStorageException)
        {
        }
    }

    public void setAmmoBg(Texture2D a_texture)
    {
        AmmoBg = a_texture;
    }

    /// <summary>
    /// A file name with several dots is cut at the first one on the Resources branch of loadImage.
    /// </summary>
    public void setAmmoBg(string a_path)
    {
        try
        {
            AmmoBg = loadImage(a_path);
        }
        catch (FileNotFoundException)
        {
            Debug.Log("LoadedWeapon::setAmmoBg(" + a_path + ") Ammo Background File not found!");
        }
        catch (IsolatedStorageException)
        {
        }
    }

    public void setAmmoRamp(Texture2D a_texture)
    {
        AmmoRamp = a_texture;
    }

    /// <summary>
    /// Same error handling as the other path-based picture setters.
    /// </summary>
    public void setAmmoRamp(string a_path)
    {
        try
        {
            AmmoRamp = loadImage(a_path);
        }
        catch (FileNotFoundException)
        {
            Debug.Log("LoadedWeapon::setAmmoRamp(" + a_path + ") Ammo Ramp File not found!");
        }
        catch (IsolatedStorageException)
        {
        }
    }

    /// <summary>
    /// Returns the pictute of the given ID
    /// </summary>
    public Texture2D getPicture(GUIPictures picID)
    {
        // Every GUIPictures member has a case, so the default throw is reached only when an
        // undefined integer is cast to GUIPictures.
        switch (picID)
        {
            case GUIPictures.UIPicture:
                return UiPicture;
            case GUIPictures.BGPicture:
                return BgPicture;
            case GUIPictures.RampPicture:
                return RampPicture;
            case GUIPictures.AmmoUI:
                return AmmoUi;
            case GUIPictures.AmmoBG:
                return AmmoBg;
            case GUIPictures.AmmoRamp:
                return AmmoRamp;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// sets the texture of the given ID to the given pixel array;
    /// </summary>
    public void setPicture(GUIPictures picID, Byte[] a_pixelArray)
    {
        // Texture2D.LoadImage decodes PNG or JPG bytes and resizes the zero-sized texture to the
        // image. An undefined picID still decodes the texture but assigns it nowhere.
        Texture2D texture = new Texture2D(0, 0);
        texture.LoadImage(a_pixelArray);
        texture.Apply();
        switch (picID)
        {
            case GUIPictures.UIPicture:
                UiPicture = texture;
                break;
            case GUIPictures.BGPicture:
                BgPicture = texture;
                break;
            case GUIPictures.RampPicture:
                RampPicture = texture;
                break;
            case GUIPictures.AmmoUI:
                AmmoUi = texture;
                break;
            case GUIPictures.AmmoBG:
                AmmoBg = texture;
                break;
            case GUIPictures.AmmoRamp:
                AmmoRamp = texture;
                break;
        }
    }

    public WeaponTypes getWeaponType()
    {
        return m_weaponType;
    }

    /// <summary>
    /// Private helper function that loads the weapon GUI textures for our uihandler
    /// </summary>
    private Texture2D loadImage(string a_filename)
    {
        // Resources.Load takes a path without an extension, so everything from the first dot on is
        // dropped: "ui.png" becomes "ui", and "my.ui.png" becomes "my".
        if(NightNodeComponent)
        {
            // Resources.Load returns null instead of throwing when nothing matches, so on this
            // branch the callers' not-found log does not appear.
            return Resources.Load<Texture2D>(m_directory + a_filename.Split('.')[0]);
        }
        else
        {
            Texture2D texture = new Texture2D(0, 0);
            // File.ReadAllBytes throws FileNotFoundException for a missing file, which the
            // path-based picture setters catch and log.
            texture.LoadImage(File.ReadAllBytes(m_directory + a_filename));
            return texture;
        }
    }

    #endregion

    #region Other scripts

    /// <summary>
    /// Uses the getPreloadedPrefab to get a preloaded weapon.
    /// Still don't want to make getPreloadedPrefab abstract, so that it
    /// still can be used with other directories, as it is now just with weapons
    /// </summary>
    public GameObject getPreloadedWeapon(string a_name)
    {
        // The same null and empty checks appear in preloadWeapon; both prepend PREFAB_PATH before
        // delegating to the base class.
        if (a_name == null)
            throw new ArgumentNullException();
        if (a_name.Length == 0)
            throw new ArgumentException("name cannot be empty");

        return getPreloadedPrefab(PREFAB_PATH + a_name);
    }

    /// <summary>
    /// Helper function that preloads weapon into a container
    /// Used when spawning a weapon in a game scene
    /// </summary>
    public GameObject preloadWeapon(string a_name)
    {
        if (a_name == null)
            throw new ArgumentNullException();
        if (a_name.Length == 0)
            throw new ArgumentException("name cannot be empty");

        return preloadPrefab(PREFAB_PATH + a_name);
    }

    /// <summary>
    /// Get a list of all prefabs this weapon includes
    /// </summary>
    public override List<string> getIncludedProjectiles()
    {
        List<string> list = new List<string>(base.getIncludedProjectiles());
        // m_projectile is appended as is, which adds a null entry when no projectile is set.
        list.Add(m_projectile);
        return list;
    }

    #endregion
}
