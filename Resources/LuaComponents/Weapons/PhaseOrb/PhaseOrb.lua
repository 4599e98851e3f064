-- Phase Orb: a slow orb that phases through planets and burns.
PhaseOrb.WeaponName = "Phase Orb"
PhaseOrb.WeaponType = "Projectile"
PhaseOrb.Projectile = "Orb"
PhaseOrb.Cooldown = 1.5
PhaseOrb.InitialVelocity = 8
PhaseOrb.MaxAmmo = 4
PhaseOrb.StartAmmo = 4
PhaseOrb.TimeRefill = 4
PhaseOrb.CoreRefill = 1
PhaseOrb.ReloadTime = 5
PhaseOrb.ProjectileCreationDistance = 1.5
PhaseOrb.StatsDamage = 40

PhaseOrb:bindLoad(function()
    PhaseOrb:setUiPicture("PhaseOrb.png")
    PhaseOrb:setBgPicture("PhaseOrbBg.png")
    PhaseOrb:setRampPicture("PhaseOrbRamp.png")
    PhaseOrb:setAmmoUi("PhaseOrbAmmo.png")
    PhaseOrb:setAmmoBg("PhaseOrbAmmoBg.png")
    PhaseOrb:setAmmoRamp("PhaseOrbAmmoRamp.png")
    PhaseOrb:preloadSound("PhaseOrbShot")
end)

PhaseOrb:bindConstructor(function(weapon)
    local self = { this = weapon }
    function self.OnLocalShoot(position, direction)
        weapon:playSound("PhaseOrbShot", false)
    end
    return self
end)
