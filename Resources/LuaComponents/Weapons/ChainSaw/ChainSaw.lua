-- Chain Saw: automatic melee, a short-lived hitbox in reach.
ChainSaw.WeaponName = "Chain Saw"
ChainSaw.WeaponType = "Melee"
ChainSaw.Projectile = "ChainSawHitBox"
ChainSaw.Automatic = true
ChainSaw.Cooldown = 0.15
ChainSaw.MaxAmmo = 100
ChainSaw.StartAmmo = 100
ChainSaw.TimeRefill = 100
ChainSaw.CoreRefill = 25
ChainSaw.ReloadTime = 2
ChainSaw.StatsDamage = 8
ChainSaw.StatsRange = 2

ChainSaw:bindLoad(function()
    ChainSaw:setUiPicture("ChainSaw.png")
    ChainSaw:setBgPicture("ChainSawBg.png")
    ChainSaw:setRampPicture("ChainSawRamp.png")
    ChainSaw:setAmmoUi("ChainSawAmmo.png")
    ChainSaw:setAmmoBg("ChainSawAmmoBg.png")
    ChainSaw:setAmmoRamp("ChainSawAmmoRamp.png")
    ChainSaw:preloadSound("ChainSawShot")
end)

ChainSaw:bindConstructor(function(weapon)
    local self = { this = weapon }
    function self.OnLocalShoot(position, direction)
        weapon:playSound("ChainSawShot", false)
    end
    return self
end)
