-- Phase Orb orb: slow, phases through planets, burns the players and buildings it passes through; only shields stop it.
Orb.ProjectileType = "Bullet"
Orb.Damage = 10
Orb.Dps = 30
Orb.Lifetime = 3
Orb.PresetMesh = "Models/PhaseOrb"
Orb:addCollideWith("Player")
Orb:addCollideWith("Building")
Orb:addCollideWith("Shield")

Orb:bindConstructor(function(orb)
    local self = { this = orb }
    orb.rigidbody.constraints = 0 -- RigidbodyConstraints.None: the orb flies with its velocity
    orb:createSphereCollider(0.8)
    function self.OnHit(collider, tag, position, damage)
        if tag == "Shield" then orb:kill() end
    end
    return self
end)
