-- Shield: a bubble around the player that stops enemy bullets for a few seconds.
ShieldUtility.UtilityName = "Shield"
ShieldUtility:setDescriptions({ English = "A bubble around you that stops enemy bullets for a few seconds.", Swedish = "En bubbla runt dig som stoppar fiendens kulor i några sekunder." })
ShieldUtility.Cooldown = 10
ShieldUtility.MaxAmmo = 1
ShieldUtility.ReloadTime = 10

ShieldUtility:bindLoad(function()
    ShieldUtility:setUiPicture("ShieldUtility.png")
    ShieldUtility:setBgPicture("ShieldUtilityBg.png")
    ShieldUtility:setRampPicture("ShieldUtilityRamp.png")
    ShieldUtility:setAmmoUi("ShieldUtilityAmmo.png")
    ShieldUtility:setAmmoBg("ShieldUtilityAmmoBg.png")
    ShieldUtility:setAmmoRamp("ShieldUtilityAmmoRamp.png")
end)

ShieldUtility:bindConstructor(function(utility)
    local self = { this = utility }
    -- the utility key activates it when its cooldown and ammo allow
    utility.ActivationEnabled = true
    function self.OnFireDown(source, target)
        utility:activateIfAble(source, target)
    end
    function self.OnActivate(source, target)
        local shield = utility:instantiateProjectileWithNameAt("EnergyShield", source, Vector2.zero())
        if shield ~= nil then
            shield:setParent(utility.OwningPlayer.transform)
        end
    end
    return self
end)
