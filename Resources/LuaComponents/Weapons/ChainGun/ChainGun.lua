-- Chain Gun: automatic, fast, low damage bullets.
ChainGun.WeaponName = "Chain Gun"
ChainGun.WeaponType = "Projectile"
ChainGun.Projectile = "ChainGunBullet"
ChainGun.Automatic = true
ChainGun.Cooldown = 0.1
ChainGun.InitialVelocity = 40
ChainGun.Accuracy = 0.9
ChainGun.MaxAmmo = 40
ChainGun.StartAmmo = 40
ChainGun.TimeRefill = 40
ChainGun.CoreRefill = 10
ChainGun.ReloadTime = 3
ChainGun.ProjectileCreationDistance = 1.2
ChainGun.StatsDamage = 5

ChainGun:bindLoad(function()
    ChainGun:setUiPicture("ChainGun.png")
    ChainGun:setBgPicture("ChainGunBg.png")
    ChainGun:setRampPicture("ChainGunRamp.png")
    ChainGun:setAmmoUi("ChainGunAmmo.png")
    ChainGun:setAmmoBg("ChainGunAmmoBg.png")
    ChainGun:setAmmoRamp("ChainGunAmmoRamp.png")
    ChainGun:preloadSound("ChainGunShot")
end)

ChainGun:bindConstructor(function(weapon)
    local self = { this = weapon }
    function self.OnLocalShoot(position, direction)
        weapon:playSound("ChainGunShot", false)
    end
    return self
end)
