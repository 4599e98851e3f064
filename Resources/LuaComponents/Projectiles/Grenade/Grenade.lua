-- Grenade Launcher grenade: pulled down by the planets, explodes on impact or when its fuse runs out.
Grenade.ProjectileType = "Bullet"
Grenade.Damage = 5
Grenade.Lifetime = 2.5
Grenade.GravityMass = 1
Grenade:addCollideWith("Player")
Grenade:addCollideWith("Building")
Grenade:addCollideWith("Planet")
Grenade:addCollideWith("Shield")

Grenade:bindConstructor(function(bullet)
    local self = { this = bullet }
    bullet.rigidbody.constraints = 0 -- RigidbodyConstraints.None: the bullet flies with its velocity
    bullet:createSphereCollider(0.3)
    -- Dies on planets and shields, and on the players and buildings it damages (not on its owner).
    function self.OnHit(collider, tag, position, damage)
        if (tag ~= "Player" and tag ~= "Building" or damage) and not bullet:getIsDead() then bullet:kill() end
    end
    function self.OnDestroy()
        bullet:createExplosionAtThis(40, 3.5, 15)
    end
    return self
end)
