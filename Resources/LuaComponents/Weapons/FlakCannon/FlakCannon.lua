-- Flak Cannon: slow shells that burst in the air.
FlakCannon.WeaponName = "Flak Cannon"
FlakCannon.WeaponType = "Projectile"
FlakCannon.Projectile = "FlakShell"
FlakCannon.Cooldown = 1
FlakCannon.InitialVelocity = 25
FlakCannon.Accuracy = 0.95
FlakCannon.MaxAmmo = 6
FlakCannon.StartAmmo = 6
FlakCannon.TimeRefill = 6
FlakCannon.CoreRefill = 2
FlakCannon.ReloadTime = 4
FlakCannon.ProjectileCreationDistance = 1.5
FlakCannon.StatsDamage = 25

FlakCannon:bindLoad(function()
    FlakCannon:setUiPicture("FlakCannon.png")
    FlakCannon:setBgPicture("FlakCannonBg.png")
    FlakCannon:setRampPicture("FlakCannonRamp.png")
    FlakCannon:setAmmoUi("FlakCannonAmmo.png")
    FlakCannon:setAmmoBg("FlakCannonAmmoBg.png")
    FlakCannon:setAmmoRamp("FlakCannonAmmoRamp.png")
    FlakCannon:preloadSound("FlakCannonShot")
end)

FlakCannon:bindConstructor(function(weapon)
    local self = { this = weapon }
    function self.OnLocalShoot(position, direction)
        weapon:playSound("FlakCannonShot", false)
    end
    return self
end)
