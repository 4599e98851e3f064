-- Shredder: a spread of shards, strong up close.
Shredder.WeaponName = "Shredder"
Shredder.WeaponType = "Projectile"
Shredder.Projectile = "ShredderShard"
Shredder.ProjectilesPerShot = 7
Shredder.Spread = 25
Shredder.SpreadAccuracy = 0.8
Shredder.VelocitySpread = 5
Shredder.Cooldown = 0.9
Shredder.InitialVelocity = 35
Shredder.MaxAmmo = 8
Shredder.StartAmmo = 8
Shredder.TimeRefill = 8
Shredder.CoreRefill = 2
Shredder.ReloadTime = 4
Shredder.ProjectileCreationDistance = 1.2
Shredder.StatsDamage = 42
Shredder.StatsRange = 10

Shredder:bindLoad(function()
    Shredder:setUiPicture("Shredder.png")
    Shredder:setBgPicture("ShredderBg.png")
    Shredder:setRampPicture("ShredderRamp.png")
    Shredder:setAmmoUi("ShredderAmmo.png")
    Shredder:setAmmoBg("ShredderAmmoBg.png")
    Shredder:setAmmoRamp("ShredderAmmoRamp.png")
    Shredder:preloadSound("ShredderShot")
end)

Shredder:bindConstructor(function(weapon)
    local self = { this = weapon }
    function self.OnLocalShoot(position, direction)
        weapon:playSound("ShredderShot", false)
    end
    return self
end)
