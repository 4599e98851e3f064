-- Flame Gun flame: burns the players and buildings it passes through, goes out on planets and shields.
Flame.ProjectileType = "Bullet"
Flame.Damage = 2
Flame.Dps = 20
Flame.Lifetime = 0.4
Flame:addCollideWith("Player")
Flame:addCollideWith("Building")
Flame:addCollideWith("Planet")
Flame:addCollideWith("Shield")

Flame:bindConstructor(function(flame)
    local self = { this = flame }
    flame.rigidbody.constraints = 0 -- RigidbodyConstraints.None: the flame flies with its velocity
    flame:createSphereCollider(0.5)
    function self.OnHit(collider, tag, position, damage)
        if tag ~= "Player" and tag ~= "Building" then flame:kill() end
    end
    return self
end)
