-- Discharger: hitscan lightning that runs through players.
Discharger.WeaponName = "Discharger"
Discharger.WeaponType = "HitScan"
Discharger.Projectile = "LightningLine"
Discharger.Cooldown = 0.8
Discharger.HitScanLength = 12
Discharger.MaxAmmo = 8
Discharger.StartAmmo = 8
Discharger.TimeRefill = 8
Discharger.CoreRefill = 2
Discharger.ReloadTime = 4
Discharger.StatsDamage = 25

Discharger:bindLoad(function()
    Discharger:setUiPicture("Discharger.png")
    Discharger:setBgPicture("DischargerBg.png")
    Discharger:setRampPicture("DischargerRamp.png")
    Discharger:setAmmoUi("DischargerAmmo.png")
    Discharger:setAmmoBg("DischargerAmmoBg.png")
    Discharger:setAmmoRamp("DischargerAmmoRamp.png")
    Discharger:preloadSound("DischargerShot")
end)

Discharger:bindConstructor(function(weapon)
    local self = { this = weapon }
    function self.OnLocalShoot(position, direction)
        weapon:playSound("DischargerShot", false)
    end
    return self
end)
