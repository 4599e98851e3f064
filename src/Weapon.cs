using UnityEngine;

/// <summary>
/// A weapon scripted in Lua, held by a player's TwoWeaponSystem. Base of HitScanWeapon, MeleeWeapon and
/// ProjectileWeapon. Keeps the cooldown, ammo and reload state; the subclasses shoot.
/// </summary>
public abstract class Weapon : LuaComponent
{
    /// <summary>
    /// How far in front of the shooting position projectiles are created.
    /// </summary>
    public float m_projectileCreationDistance;

    /// <summary>
    /// Lua OnShoot(position, direction) on the master and OnLocalShoot on every client.
    /// </summary>
    protected LuaFunction m_shootFunc;
    protected LuaFunction m_localShootFunc;

    private float m_cooldown;
    private float m_cooldownEndTime;
    private float m_chargeTime;
    private float m_delay;

    public string Projectile { get; private set; }
    public bool IsAutomatic { get; private set; }
    public float Accuracy { get; private set; }
    public int ProjectilesPerShot { get; private set; }
    /// <summary>Spread of the projectiles of one shot, in radians.</summary>
    public float Spread { get; private set; }
    public float SpreadAccuracy { get; private set; }
    public float PositionSpread { get; private set; }

    public int CurrentAmmo { get; set; }
    public int MaxAmmo { get; private set; }
    public int AmmoPerShot { get; private set; }
    /// <summary>Reloading refills the ammo up to this much; it starts when the ammo drops below it.</summary>
    public int AmmoTimeRefill { get; private set; }
    /// <summary>Ammo added by each collected energy core.</summary>
    public int AmmoCoreRefill { get; private set; }
    public bool IsReloading { get; set; }
    /// <summary>Duration of a reload.</summary>
    public float ReloadTime { get; private set; }
    /// <summary>Time at which the current reload ends.</summary>
    public float ReloadEndTime { get; private set; }

    public Texture2D UiPicture { get; private set; }
    public Texture2D BackgroundPicture { get; private set; }
    public Texture2D RampPicture { get; private set; }
    public Texture2D AmmoUi { get; private set; }
    public Texture2D AmmoBackground { get; private set; }
    public Texture2D AmmoRamp { get; private set; }

    protected override LuaTable getNewTable(LoadedLuaComponent a_loaded)
    {
        if (a_loaded is LoadedWeapon)
            return ((LoadedWeapon)a_loaded).getNewInstance(this);
        throw new System.ArgumentException("Tried to create a weapon from " + a_loaded.GetType() + " called " + a_loaded.getLuaFileName());
    }

    public override void bindLuaFunctions(LuaTable a_luaTable)
    {
        base.bindLuaFunctions(a_luaTable);
        if (PhotonNetwork.isMasterClient)
            m_shootFunc = m_luaTable["OnShoot"] as LuaFunction;
        m_localShootFunc = m_luaTable["OnLocalShoot"] as LuaFunction;
    }

    /// <summary>
    /// Finishes a reload once its time is up.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (IsReloading && Time.time >= ReloadEndTime)
        {
            IsReloading = false;
            CurrentAmmo = Mathf.Clamp(Mathf.Max(CurrentAmmo, AmmoTimeRefill), 0, MaxAmmo);
        }
    }

    /// <summary>
    /// Aims from a_position in a_direction (radians) and shoots. The base checks whether the weapon may shoot:
    /// it refuses (returns false) without an enabled owner, while the owner's shooting is disabled
    /// (DisableShootingBuff), during the cooldown and while the ammo does not cover a shot (an empty weapon waits
    /// for its reload).
    /// </summary>
    public virtual bool aimAndShoot(Vector2 a_position, float a_direction)
    {
        return OwningPlayer != null && !OwningPlayer.getIsDeadOrInactive()
            && OwningPlayer.Stats.getStat(DisableShootingBuff.STAT_NAME) <= 0
            && Time.time >= m_cooldownEndTime
            && CurrentAmmo >= AmmoPerShot;
    }

    /// <summary>
    /// Fires the weapon from a_position in a_direction (radians).
    /// </summary>
    protected virtual void shoot(Vector2 a_position, float a_direction)
    {
    }

    /// <summary>
    /// Starts the cooldown after a shot.
    /// </summary>
    public void invokeCooldown()
    {
        setRemainingCooldown(m_cooldown);
    }

    /// <summary>
    /// Starts reloading unless a reload is already running.
    /// </summary>
    public void startReloading()
    {
        if (!IsReloading)
        {
            IsReloading = true;
            ReloadEndTime = Time.time + ReloadTime;
        }
    }

    /// <summary>
    /// Adds ammo, up to MaxAmmo.
    /// </summary>
    public void addAmmo(int a_amount)
    {
        CurrentAmmo = Mathf.Clamp(CurrentAmmo + a_amount, 0, MaxAmmo);
    }

    /// <summary>
    /// Shows the weapon's model, Prefabs/Weapons/&lt;name&gt;, as a child of the weapon, if there is one.
    /// </summary>
    public void setWeaponPrefab(string a_name)
    {
        GameObject prefab = Resources.Load(LoadedWeapon.PREFAB_PATH + a_name) as GameObject;
        if (prefab != null)
            ((GameObject)Instantiate(prefab, transform.position, transform.rotation)).transform.parent = transform;
    }

    [RPC] public void setWeaponProjectile(string a_value) { forward("setWeaponProjectile", a_value); Projectile = a_value; }
    [RPC] public void setCooldown(float a_value) { forward("setCooldown", a_value); m_cooldown = a_value; }
    [RPC] public void setRemainingCooldown(float a_value) { forward("setRemainingCooldown", a_value); m_cooldownEndTime = Time.time + a_value; }
    [RPC] public void setAccuracy(float a_value) { forward("setAccuracy", a_value); Accuracy = a_value; }
    [RPC] public void setIsAutomatic(bool a_value) { forward("setIsAutomatic", a_value); IsAutomatic = a_value; }
    [RPC] public void setChargeTime(float a_value) { forward("setChargeTime", a_value); m_chargeTime = a_value; }
    [RPC] public void setDelay(float a_value) { forward("setDelay", a_value); m_delay = a_value; }
    [RPC] public void setMaxAmmo(int a_value) { forward("setMaxAmmo", a_value); MaxAmmo = a_value; }
    [RPC] public void setCurrentAmmo(int a_value) { forward("setCurrentAmmo", a_value); CurrentAmmo = a_value; }
    [RPC] public void setProjectilesPerShot(int a_value) { forward("setProjectilesPerShot", a_value); ProjectilesPerShot = a_value; }
    [RPC] public void setSpread(float a_value) { forward("setSpread", a_value); Spread = a_value; }
    [RPC] public void setSpreadAccuracy(float a_value) { forward("setSpreadAccuracy", a_value); SpreadAccuracy = a_value; }
    [RPC] public void setPositionSpread(float a_value) { forward("setPositionSpread", a_value); PositionSpread = a_value; }
    [RPC] public void setAmmoTimeRefill(int a_value) { forward("setAmmoTimeRefill", a_value); AmmoTimeRefill = a_value; }
    [RPC] public void setAmmoCoreRefill(int a_value) { forward("setAmmoCoreRefill", a_value); AmmoCoreRefill = a_value; }
    [RPC] public void setAmmoPerShot(int a_value) { forward("setAmmoPerShot", a_value); AmmoPerShot = a_value; }
    [RPC] public void setReloadTime(float a_value) { forward("setReloadTime", a_value); ReloadTime = a_value; }

    public void setUiPicture(Texture2D a_texture) { UiPicture = a_texture; }
    public void setBackgroundPicture(Texture2D a_texture) { BackgroundPicture = a_texture; }
    public void setRampPicture(Texture2D a_texture) { RampPicture = a_texture; }
    public void setAmmoUi(Texture2D a_texture) { AmmoUi = a_texture; }
    public void setAmmoBg(Texture2D a_texture) { AmmoBackground = a_texture; }
    public void setAmmoRamp(Texture2D a_texture) { AmmoRamp = a_texture; }

    /// <summary>
    /// Sends a setter to the other clients when the master changes a stat after the weapon was loaded
    /// (during loading every client sets the stats itself).
    /// </summary>
    private void forward(string a_rpc, object a_value)
    {
        if (PhotonNetwork.isMasterClient && m_pastFirstLoad)
            photonView.RPC(a_rpc, PhotonTargets.Others, a_value);
    }
}
