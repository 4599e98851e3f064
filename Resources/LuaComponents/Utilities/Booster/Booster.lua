-- Booster: a few seconds of faster running, higher jumps and better air control.
Booster.UtilityName = "Booster"
Booster:setDescriptions({ English = "Three seconds of faster running, higher jumps and better air control.", Swedish = "Tre sekunder av snabbare löpning, högre hopp och bättre kontroll i luften." })
Booster.Cooldown = 8
Booster.MaxAmmo = 1
Booster.ReloadTime = 8

Booster:bindLoad(function()
    Booster:setUiPicture("Booster.png")
    Booster:setBgPicture("BoosterBg.png")
    Booster:setRampPicture("BoosterRamp.png")
    Booster:setAmmoUi("BoosterAmmo.png")
    Booster:setAmmoBg("BoosterAmmoBg.png")
    Booster:setAmmoRamp("BoosterAmmoRamp.png")
end)

Booster:bindConstructor(function(utility)
    local self = { this = utility }
    -- the utility key activates it when its cooldown and ammo allow
    utility.ActivationEnabled = true
    function self.OnFireDown(source, target)
        utility:activateIfAble(source, target)
    end
    -- Runs on every client: each one keeps the owner's Stats.
    function self.OnLocalActivate(source, target)
        local timer = Buff.newBuffTimer(3)
        local buffs = utility.OwningPlayer.Buffs
        buffs:add(Buff.newRelativeBuff("maxRunningSpeed", 0.75, timer))
        buffs:add(Buff.newConstantBuff("jumpStrength", 5, timer))
        buffs:add(Buff.newLuaBuff({ Condition = timer, GetIncreasement = function(name, baseValue)
            if name == "airAcceleration" then return baseValue * 0.5 end
            return 0
        end }))
    end
    return self
end)
