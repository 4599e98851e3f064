-- Hornet: turns toward the nearest enemy.
Hornet.ProjectileType = "Bullet"
Hornet.Damage = 10
Hornet.Lifetime = 3
Hornet:addCollideWith("Player")
Hornet:addCollideWith("Building")
Hornet:addCollideWith("Planet")
Hornet:addCollideWith("Shield")

Hornet:bindConstructor(function(bullet)
    local self = { this = bullet }
    bullet.rigidbody.constraints = 0 -- RigidbodyConstraints.None: the bullet flies with its velocity
    bullet:createSphereCollider(0.25)
    -- Dies on planets and shields, and on the players and buildings it damages (not on its owner).
    function self.OnHit(collider, tag, position, damage)
        if (tag ~= "Player" and tag ~= "Building" or damage) and not bullet:getIsDead() then bullet:kill() end
    end
    function self.OnUpdate(dt)
        local owner, position = bullet.OwningPlayer, bullet:getPosition()
        local target, range = nil, 20
        Collection.forEach(getAllPlayers(), function(player)
            local p = Vector3.DecreaseDimension(player.transform.position)
            local d = Vector2.Distance(position, p)
            if d < range and not owner:sharesTeamWith(player) and not player:getIsDeadOrInactive() then target, range = p, d end
        end)
        if target ~= nil then
            local velocity = bullet:getVelocity()
            local wanted = Vector2.SetMagnitude(Vector2.Subtract(target, position), Vector2.Magnitude(velocity))
            bullet:setVelocity(Vector2.Lerp(velocity, wanted, 3 * dt), true)
        end
    end
    return self
end)
