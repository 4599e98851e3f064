-- Hornets: three homing hornets a shot.
Hornets.WeaponName = "Hornets"
Hornets.WeaponType = "Projectile"
Hornets.Projectile = "Hornet"
Hornets.ProjectilesPerShot = 3
Hornets.Spread = 40
Hornets.Cooldown = 1.2
Hornets.InitialVelocity = 14
Hornets.MaxAmmo = 9
Hornets.StartAmmo = 9
Hornets.TimeRefill = 9
Hornets.CoreRefill = 3
Hornets.ReloadTime = 5
Hornets.ProjectileCreationDistance = 1.2
Hornets.StatsDamage = 30

Hornets:bindLoad(function()
    Hornets:setUiPicture("Hornets.png")
    Hornets:setBgPicture("HornetsBg.png")
    Hornets:setRampPicture("HornetsRamp.png")
    Hornets:setAmmoUi("HornetsAmmo.png")
    Hornets:setAmmoBg("HornetsAmmoBg.png")
    Hornets:setAmmoRamp("HornetsAmmoRamp.png")
    Hornets:preloadSound("HornetsShot")
end)

Hornets:bindConstructor(function(weapon)
    local self = { this = weapon }
    function self.OnLocalShoot(position, direction)
        weapon:playSound("HornetsShot", false)
    end
    return self
end)
