-- Flak Cannon shell: bursts when it hits or after a short flight.
FlakShell.ProjectileType = "Bullet"
FlakShell.Damage = 10
FlakShell.Lifetime = 0.7
FlakShell:addCollideWith("Player")
FlakShell:addCollideWith("Building")
FlakShell:addCollideWith("Planet")
FlakShell:addCollideWith("Shield")

FlakShell:bindConstructor(function(bullet)
    local self = { this = bullet }
    bullet.rigidbody.constraints = 0 -- RigidbodyConstraints.None: the bullet flies with its velocity
    bullet:createSphereCollider(0.3)
    -- Dies on planets and shields, and on the players and buildings it damages (not on its owner).
    function self.OnHit(collider, tag, position, damage)
        if (tag ~= "Player" and tag ~= "Building" or damage) and not bullet:getIsDead() then bullet:kill() end
    end
    function self.OnDestroy()
        bullet:createExplosionAtThis(15, 3, 8)
    end
    return self
end)
