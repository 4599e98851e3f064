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
    /// Lua OnShoot(position, direction), bound on the master only.
    /// </summary>
    protected LuaFunction m_shootFunc;
    /// <summary>Lua OnLocalShoot, called on every client when the weapon shoots.</summary>
    protected LuaFunction m_localShootFunc;

    private float m_cooldown;
    private float m_cooldownEndTime;

    /// <summary>Name of the projectile the weapon fires.</summary>
    public string Projectile { get; private set; }
    /// <summary>Whether the weapon keeps firing while its button is held.</summary>
    public bool IsAutomatic { get; private set; }
    /// <summary>Accuracy of the weapon's aim.</summary>
    public float Accuracy { get; private set; }
    /// <summary>Number of projectiles fired by one shot.</summary>
    public int ProjectilesPerShot { get; private set; }
    /// <summary>Spread of the projectiles of one shot, in radians.</summary>
    public float Spread { get; private set; }
    /// <summary>Accuracy of the spread of one shot.</summary>
    public float SpreadAccuracy { get; private set; }
    /// <summary>Spread of the projectiles' start positions.</summary>
    public float PositionSpread { get; private set; }

    /// <summary>Ammo left.</summary>
    public int CurrentAmmo { get; set; }
    /// <summary>Most ammo the weapon holds.</summary>
    public int MaxAmmo { get; private set; }
    /// <summary>Ammo used by one shot.</summary>
    public int AmmoPerShot { get; private set; }
    /// <summary>Reloading refills the ammo up to this much; it starts when the ammo drops below it.</summary>
    public int AmmoTimeRefill { get; private set; }
    /// <summary>Ammo added by each collected energy core.</summary>
    public int AmmoCoreRefill { get; private set; }
    /// <summary>Whether a reload is running.</summary>
    public bool IsReloading { get; set; }
    /// <summary>Duration of a reload.</summary>
    public float ReloadTime { get; private set; }
    /// <summary>Time at which the current reload ends.</summary>
    public float ReloadEndTime { get; private set; }
    /// <summary>Charge time of a shot, as the script gives it (no shot of the game waits for it).</summary>
    public float ChargeTime { get; private set; }
    /// <summary>Delay of a shot, as the script gives it (no shot of the game waits for it).</summary>
    public float Delay { get; private set; }

    /// <summary>The weapon's picture in the UI.</summary>
    public Texture2D UiPicture { get; private set; }
    /// <summary>Background of the weapon's UI picture.</summary>
    public Texture2D BackgroundPicture { get; private set; }
    /// <summary>Ramp texture of the weapon's UI picture.</summary>
    public Texture2D RampPicture { get; private set; }
    /// <summary>The ammo display's picture.</summary>
    public Texture2D AmmoUi { get; private set; }
    /// <summary>Background of the ammo display.</summary>
    public Texture2D AmmoBackground { get; private set; }
    /// <summary>Ramp texture of the ammo display.</summary>
    public Texture2D AmmoRamp { get; private set; }

    /// <summary>
    /// The weapon's Lua table, made by its LoadedWeapon.
    /// </summary>
    protected override LuaTable getNewTable(LoadedLuaComponent a_loaded)
    {
        if (a_loaded is LoadedWeapon)
            return ((LoadedWeapon)a_loaded).getNewInstance(this);
        throw new System.ArgumentException("Tried to create a weapon from " + a_loaded.GetType() + " called " + a_loaded.getLuaFileName());
    }

    /// <summary>
    /// Binds the Lua shoot functions (OnShoot only on the master).
    /// </summary>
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

    /// <summary>Sets the projectile name.</summary>
    [RPC] public void setWeaponProjectile(string a_value) { forward("setWeaponProjectile", a_value); Projectile = a_value; }
    /// <summary>Sets the cooldown after a shot.</summary>
    [RPC] public void setCooldown(float a_value) { forward("setCooldown", a_value); m_cooldown = a_value; }
    /// <summary>Ends the cooldown a_value seconds from now.</summary>
    [RPC] public void setRemainingCooldown(float a_value) { forward("setRemainingCooldown", a_value); m_cooldownEndTime = Time.time + a_value; }
    /// <summary>Sets the accuracy.</summary>
    [RPC] public void setAccuracy(float a_value) { forward("setAccuracy", a_value); Accuracy = a_value; }
    /// <summary>Sets whether the weapon is automatic.</summary>
    [RPC] public void setIsAutomatic(bool a_value) { forward("setIsAutomatic", a_value); IsAutomatic = a_value; }
    /// <summary>Sets the charge time.</summary>
    [RPC] public void setChargeTime(float a_value) { forward("setChargeTime", a_value); ChargeTime = a_value; }
    /// <summary>Sets the delay.</summary>
    [RPC] public void setDelay(float a_value) { forward("setDelay", a_value); Delay = a_value; }
    /// <summary>Sets the most ammo.</summary>
    [RPC] public void setMaxAmmo(int a_value) { forward("setMaxAmmo", a_value); MaxAmmo = a_value; }
    /// <summary>Sets the ammo left.</summary>
    [RPC] public void setCurrentAmmo(int a_value) { forward("setCurrentAmmo", a_value); CurrentAmmo = a_value; }
    /// <summary>Sets the projectiles per shot.</summary>
    [RPC] public void setProjectilesPerShot(int a_value) { forward("setProjectilesPerShot", a_value); ProjectilesPerShot = a_value; }
    /// <summary>Sets the spread, in radians.</summary>
    [RPC] public void setSpread(float a_value) { forward("setSpread", a_value); Spread = a_value; }
    /// <summary>Sets the spread accuracy.</summary>
    [RPC] public void setSpreadAccuracy(float a_value) { forward("setSpreadAccuracy", a_value); SpreadAccuracy = a_value; }
    /// <summary>Sets the position spread.</summary>
    [RPC] public void setPositionSpread(float a_value) { forward("setPositionSpread", a_value); PositionSpread = a_value; }
    /// <summary>Sets the ammo a reload refills up to.</summary>
    [RPC] public void setAmmoTimeRefill(int a_value) { forward("setAmmoTimeRefill", a_value); AmmoTimeRefill = a_value; }
    /// <summary>Sets the ammo an energy core adds.</summary>
    [RPC] public void setAmmoCoreRefill(int a_value) { forward("setAmmoCoreRefill", a_value); AmmoCoreRefill = a_value; }
    /// <summary>Sets the ammo used by one shot.</summary>
    [RPC] public void setAmmoPerShot(int a_value) { forward("setAmmoPerShot", a_value); AmmoPerShot = a_value; }
    /// <summary>Sets the duration of a reload.</summary>
    [RPC] public void setReloadTime(float a_value) { forward("setReloadTime", a_value); ReloadTime = a_value; }

    /// <summary>Sets the UI picture.</summary>
    public void setUiPicture(Texture2D a_texture) { UiPicture = a_texture; }
    /// <summary>Sets the UI picture's background.</summary>
    public void setBackgroundPicture(Texture2D a_texture) { BackgroundPicture = a_texture; }
    /// <summary>Sets the UI picture's ramp texture.</summary>
    public void setRampPicture(Texture2D a_texture) { RampPicture = a_texture; }
    /// <summary>Sets the ammo display's picture.</summary>
    public void setAmmoUi(Texture2D a_texture) { AmmoUi = a_texture; }
    /// <summary>Sets the ammo display's background.</summary>
    public void setAmmoBg(Texture2D a_texture) { AmmoBackground = a_texture; }
    /// <summary>Sets the ammo display's ramp texture.</summary>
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
