-- Kasainami: a heavy blade, slow melee slashes.
Kasainami.WeaponName = "Kasainami"
Kasainami.WeaponType = "Melee"
Kasainami.Projectile = "KasainamiSlash"
Kasainami.Cooldown = 0.7
Kasainami.MaxAmmo = 20
Kasainami.StartAmmo = 20
Kasainami.TimeRefill = 20
Kasainami.CoreRefill = 5
Kasainami.ReloadTime = 3
Kasainami.StatsDamage = 30
Kasainami.StatsRange = 3

Kasainami:bindLoad(function()
    Kasainami:setUiPicture("Kasainami.png")
    Kasainami:setBgPicture("KasainamiBg.png")
    Kasainami:setRampPicture("KasainamiRamp.png")
    Kasainami:setAmmoUi("KasainamiAmmo.png")
    Kasainami:setAmmoBg("KasainamiAmmoBg.png")
    Kasainami:setAmmoRamp("KasainamiAmmoRamp.png")
    Kasainami:preloadSound("KasainamiShot")
end)

Kasainami:bindConstructor(function(weapon)
    local self = { this = weapon }
    function self.OnLocalShoot(position, direction)
        weapon:playSound("KasainamiShot", false)
    end
    return self
end)
