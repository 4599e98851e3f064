-- Shredder shard: one of a spread, short range.
ShredderShard.ProjectileType = "Bullet"
ShredderShard.Damage = 6
ShredderShard.Lifetime = 0.35
ShredderShard:addCollideWith("Player")
ShredderShard:addCollideWith("Building")
ShredderShard:addCollideWith("Planet")
ShredderShard:addCollideWith("Shield")

ShredderShard:bindConstructor(function(bullet)
    local self = { this = bullet }
    bullet.rigidbody.constraints = 0 -- RigidbodyConstraints.None: the bullet flies with its velocity
    bullet:createSphereCollider(0.15)
    -- Dies on planets and shields, and on the players and buildings it damages (not on its owner).
    function self.OnHit(collider, tag, position, damage)
        if (tag ~= "Player" and tag ~= "Building" or damage) and not bullet:getIsDead() then bullet:kill() end
    end
    return self
end)
