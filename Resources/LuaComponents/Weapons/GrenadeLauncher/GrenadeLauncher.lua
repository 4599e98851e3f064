-- Grenade Launcher: grenades that fall to planets and explode.
GrenadeLauncher.WeaponName = "Grenade Launcher"
GrenadeLauncher.WeaponType = "Projectile"
GrenadeLauncher.Projectile = "Grenade"
GrenadeLauncher.Cooldown = 0.9
GrenadeLauncher.InitialVelocity = 20
GrenadeLauncher.MaxAmmo = 6
GrenadeLauncher.StartAmmo = 6
GrenadeLauncher.TimeRefill = 6
GrenadeLauncher.CoreRefill = 2
GrenadeLauncher.ReloadTime = 4
GrenadeLauncher.ProjectileCreationDistance = 1.5
GrenadeLauncher.StatsDamage = 40

GrenadeLauncher:bindLoad(function()
    GrenadeLauncher:setUiPicture("GrenadeLauncher.png")
    GrenadeLauncher:setBgPicture("GrenadeLauncherBg.png")
    GrenadeLauncher:setRampPicture("GrenadeLauncherRamp.png")
    GrenadeLauncher:setAmmoUi("GrenadeLauncherAmmo.png")
    GrenadeLauncher:setAmmoBg("GrenadeLauncherAmmoBg.png")
    GrenadeLauncher:setAmmoRamp("GrenadeLauncherAmmoRamp.png")
    GrenadeLauncher:preloadSound("GrenadeLauncherShot")
end)

GrenadeLauncher:bindConstructor(function(weapon)
    local self = { this = weapon }
    function self.OnLocalShoot(position, direction)
        weapon:playSound("GrenadeLauncherShot", false)
    end
    return self
end)
