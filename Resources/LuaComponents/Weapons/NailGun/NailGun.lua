-- Nail Gun: fast, accurate nails.
NailGun.WeaponName = "Nail Gun"
NailGun.WeaponType = "Projectile"
NailGun.Projectile = "Nail"
NailGun.Cooldown = 0.25
NailGun.InitialVelocity = 50
NailGun.Accuracy = 0.97
NailGun.MaxAmmo = 20
NailGun.StartAmmo = 20
NailGun.TimeRefill = 20
NailGun.CoreRefill = 5
NailGun.ReloadTime = 3
NailGun.ProjectileCreationDistance = 1.2
NailGun.StatsDamage = 15

NailGun:bindLoad(function()
    NailGun:setUiPicture("NailGun.png")
    NailGun:setBgPicture("NailGunBg.png")
    NailGun:setRampPicture("NailGunRamp.png")
    NailGun:setAmmoUi("NailGunAmmo.png")
    NailGun:setAmmoBg("NailGunAmmoBg.png")
    NailGun:setAmmoRamp("NailGunAmmoRamp.png")
    NailGun:preloadSound("NailGunShot")
end)

NailGun:bindConstructor(function(weapon)
    local self = { this = weapon }
    function self.OnLocalShoot(position, direction)
        weapon:playSound("NailGunShot", false)
    end
    return self
end)
