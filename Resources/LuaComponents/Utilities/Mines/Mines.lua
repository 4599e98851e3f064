-- Mines: drops a mine where the player stands; it explodes under an enemy.
Mines.UtilityName = "Mines"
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
    function self.OnActivate(source, target)
        utility:instantiateProjectileWithNameAt("Mine", source, Vector2.zero())
    end
    return self
end)
