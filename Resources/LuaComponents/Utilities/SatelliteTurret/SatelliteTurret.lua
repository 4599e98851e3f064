-- Satellite Turret: for a while a satellite circles the player and shoots the nearest enemy it can see.
SatelliteTurret.UtilityName = "Satellite Turret"
SatelliteTurret:setDescriptions({ English = "For eight seconds a satellite circles you and shoots the nearest enemy it can see.", Swedish = "I åtta sekunder cirklar en satellit runt dig och skjuter närmaste fiende den ser." })
SatelliteTurret.Cooldown = 15
SatelliteTurret.MaxAmmo = 1
SatelliteTurret.ReloadTime = 15

SatelliteTurret:bindLoad(function()
    SatelliteTurret:setUiPicture("SatelliteTurret.png")
    SatelliteTurret:setBgPicture("SatelliteTurretBg.png")
    SatelliteTurret:setRampPicture("SatelliteTurretRamp.png")
    SatelliteTurret:setAmmoUi("SatelliteTurretAmmo.png")
    SatelliteTurret:setAmmoBg("SatelliteTurretAmmoBg.png")
    SatelliteTurret:setAmmoRamp("SatelliteTurretAmmoRamp.png")
end)

SatelliteTurret:bindConstructor(function(utility)
    local self = { this = utility, activeUntil = 0, nextShot = 0 }
    -- the utility key activates it when its cooldown and ammo allow
    utility.ActivationEnabled = true
    function self.OnFireDown(source, target)
        utility:activateIfAble(source, target)
    end
    function self.OnActivate(source, target)
        self.activeUntil = Time.time() + 8
    end
    function self.OnUpdate(dt)
        local owner = utility.OwningPlayer
        if owner == nil or Time.time() > self.activeUntil or Time.time() < self.nextShot then return end
        local center = Vector3.DecreaseDimension(owner.transform.position)
        local position = Vector2.Add(center, GameMathHelper.polarToCartesian(Time.time() * 2, 2))
        local target, range = nil, 15
        Collection.forEach(getAllPlayers(), function(player)
            local p = Vector3.DecreaseDimension(player.transform.position)
            local d = Vector2.Distance(position, p)
            if d > 0 and d < range and not owner:sharesTeamWith(player) and not player:getIsDeadOrInactive()
                and not Physics.RaycastLayerName(Ray.CreateRayWithTarget(Vector2.ToVector3(position), Vector2.ToVector3(p)), "Environment", d) then
                target, range = p, d
            end
        end)
        if target ~= nil then
            utility:instantiateProjectile("ChainGunBullet", position, target, 35)
            self.nextShot = Time.time() + 0.4
        end
    end
    return self
end)
