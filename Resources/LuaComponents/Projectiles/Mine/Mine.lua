-- Mine (Mines utility): lies still until an enemy touches it, then explodes.
Mine.ProjectileType = "Bullet"
Mine.Damage = 10
Mine.Lifetime = 30
Mine:addCollideWith("Player")

Mine:bindConstructor(function(mine)
    local self = { this = mine, triggered = false }
    mine:createSphereCollider(0.8)
    -- damage is false for the owner and teammates, who do not set it off.
    function self.OnHit(collider, tag, position, damage)
        if damage and not self.triggered then
            self.triggered = true
            mine:kill()
        end
    end
    function self.OnDestroy()
        if self.triggered then mine:createExplosionAtThis(40, 3, 10) end
    end
    return self
end)
