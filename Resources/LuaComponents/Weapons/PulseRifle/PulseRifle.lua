-- Pulse Rifle: hitscan pulses that stop at the first hit.
PulseRifle.WeaponName = "Pulse Rifle"
PulseRifle.WeaponType = "HitScan"
PulseRifle.Projectile = "PulseBeam"
PulseRifle.Cooldown = 0.3
PulseRifle.HitScanLength = 30
PulseRifle.MaxAmmo = 20
PulseRifle.StartAmmo = 20
PulseRifle.TimeRefill = 20
PulseRifle.CoreRefill = 5
PulseRifle.ReloadTime = 3
PulseRifle.StatsDamage = 12

PulseRifle:bindLoad(function()
    PulseRifle:setUiPicture("PulseRifle.png")
    PulseRifle:setBgPicture("PulseRifleBg.png")
    PulseRifle:setRampPicture("PulseRifleRamp.png")
    PulseRifle:setAmmoUi("PulseRifleAmmo.png")
    PulseRifle:setAmmoBg("PulseRifleAmmoBg.png")
    PulseRifle:setAmmoRamp("PulseRifleAmmoRamp.png")
    PulseRifle:preloadSound("PulseRifleShot")
end)

PulseRifle:bindConstructor(function(weapon)
    local self = { this = weapon }
    function self.OnLocalShoot(position, direction)
        weapon:playSound("PulseRifleShot", false)
    end
    return self
end)
