-- Flame Gun: automatic, short range, burning flames.
FlameGun.WeaponName = "Flame Gun"
FlameGun.WeaponType = "Projectile"
FlameGun.Projectile = "Flame"
FlameGun.Automatic = true
FlameGun.Cooldown = 0.05
FlameGun.InitialVelocity = 15
FlameGun.VelocitySpread = 3
FlameGun.Accuracy = 0.85
FlameGun.MaxAmmo = 100
FlameGun.StartAmmo = 100
FlameGun.TimeRefill = 100
FlameGun.CoreRefill = 25
FlameGun.ReloadTime = 3
FlameGun.ProjectileCreationDistance = 1.2
FlameGun.StatsDamage = 2
FlameGun.StatsRange = 6

FlameGun:bindLoad(function()
    FlameGun:setUiPicture("FlameGun.png")
    FlameGun:setBgPicture("FlameGunBg.png")
    FlameGun:setRampPicture("FlameGunRamp.png")
    FlameGun:setAmmoUi("FlameGunAmmo.png")
    FlameGun:setAmmoBg("FlameGunAmmoBg.png")
    FlameGun:setAmmoRamp("FlameGunAmmoRamp.png")
    FlameGun:preloadSound("FlameGunShot")
end)

FlameGun:bindConstructor(function(weapon)
    local self = { this = weapon }
    function self.OnLocalShoot(position, direction)
        weapon:playSound("FlameGunShot", false)
    end
    return self
end)
