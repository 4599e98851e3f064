-- Nail Gun nail: turned along its flight.
Nail.ProjectileType = "Bullet"
Nail.Damage = 15
Nail.Lifetime = 1.5
Nail:addCollideWith("Player")
Nail:addCollideWith("Building")
Nail:addCollideWith("Planet")
Nail:addCollideWith("Shield")

Nail:bindConstructor(function(bullet)
    local self = { this = bullet }
    bullet.rigidbody.constraints = 0 -- RigidbodyConstraints.None: the bullet flies with its velocity
    bullet:createSphereCollider(0.15)
    -- Dies on planets and shields, and on the players and buildings it damages (not on its owner).
    function self.OnHit(collider, tag, position, damage)
        if (tag ~= "Player" and tag ~= "Building" or damage) and not bullet:getIsDead() then bullet:kill() end
    end
    function self.OnCreate()
        bullet:setRotation(Quaternion.EulerXYZ(0, 0, math.deg(GameMathHelper.getDirection(bullet:getVelocity()))))
    end
    return self
end)
