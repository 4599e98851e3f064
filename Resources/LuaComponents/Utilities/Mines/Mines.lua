-- Mines: drops a mine where the player stands; it explodes under an enemy.
Mines.UtilityName = "Mines"
Mines:setDescriptions({ English = "Drops a mine where you stand; it explodes under an enemy. Holds three.", Swedish = "Lägger en mina där du står; den exploderar under en fiende. Rymmer tre." })
Mines.Cooldown = 1
Mines.MaxAmmo = 3
Mines.ReloadTime = 10

Mines:bindLoad(function()
    Mines:setUiPicture("Mines.png")
    Mines:setBgPicture("MinesBg.png")
    Mines:setRampPicture("MinesRamp.png")
    Mines:setAmmoUi("MinesAmmo.png")
    Mines:setAmmoBg("MinesAmmoBg.png")
    Mines:setAmmoRamp("MinesAmmoRamp.png")
end)

Mines:bindConstructor(function(utility)
    local self = { this = utility }
    -- the utility key activates it when its cooldown and ammo allow
    utility.ActivationEnabled = true
    function self.OnFireDown(source, target)
        utility:activateIfAble(source, target)
    end
    function self.OnActivate(source, target)
        utility:instantiateProjectileWithNameAt("Mine", source, Vector2.zero())
    end
    return self
end)
